/*
 * Runs the title-screen file menu, where the rows are Resume, New, Settings and Jump.
 * ResetSelection decides which rows can be reached: Resume only when a savegame file exists, and
 * Jump only when its slot object is already active. Up and Down move `pos` inside that range, and
 * RecalculateImages redraws the highlight. Confirm branches on the row: it loads or starts a game
 * through the fader, or it opens one of the linked menus. The `slots` array is indexed by the
 * Selection values, so its order must match the enum.
 */
using UnityEngine;

public sealed class FileSelectionMenu : AbstractMenu
{
    [SerializeField] private Fader fader;
    [SerializeField] private FileMenuButton[] slots;
    [SerializeField] private AbstractMenu submenu, settingsMenu, securityMenu;
    [SerializeField] private Savegame initialState;

    /// <summary>
    /// Each value doubles as an index into `slots`, so Resume is 0, New is 1, Settings is 2 and
    /// Jump is 3.
    /// </summary>
    private enum Selection
    {
        Resume,
        New,
        Settings,
        Jump,
    }
    private Selection pos;

    public sealed override bool isCloseable => false;
    protected sealed override bool pauseGame => false;

    [SerializeField] private Sprite defaultSprite, selectedSprite;

    private bool resumable;

    private Selection minimumSelection;
    private Selection maximumSelection;

    /// <summary>
    /// Settings are loaded before any menu logic runs.
    /// </summary>
    private void Awake() => Settings.Load();

    protected override void ResetSelection()
    {
        // The existence of this file is the only test for whether a game can be resumed.
        var path = Application.persistentDataPath + "/savegame.dat";
        resumable = System.IO.File.Exists(path);

        slots[0].gameObject.SetActive(resumable);
        // Without a save the Resume slot is hidden and the cursor starts at New, so Up stops
        // there.
        minimumSelection = resumable ? 0 : Selection.New;
        // The Jump row can only be reached when its slot was already enabled, for example in the
        // scene; otherwise Settings is the last row.
        maximumSelection = slots[(int)Selection.Jump].gameObject.activeSelf ? Selection.Jump : Selection.Settings;
        pos = minimumSelection;
    }

    public sealed override bool Confirm()
    {
        PlayerInfo.blocked = false;

        switch (pos)
        {
            case Selection.Resume:
                // The initial state is loaded first, and then Savegame.Load runs through the
                // fader.
                initialState.LoadInto();
                fader.Fade(Savegame.Load);
                break;
            case Selection.New:
                // When a save already exists, starting a new game opens the security menu instead
                // of loading the initial state directly.
                if (resumable)
                {
                    securityMenu.SetActive(true);
                }
                else
                {
                    fader.LoadState(initialState);
                }
                break;
            case Selection.Jump:
                submenu.SetActive(true);
                break;
            // Only Settings hides this menu; the Resume, New and Jump branches leave it active.
            case Selection.Settings:
                settingsMenu.SetActive(true);
                SetActive(false);
                break;
        }

        // Always reports success, so MenuUpdater always plays the submit sound.
        return true;
    }

    public sealed override bool Down()
    {
        // Returning false at the edge makes MenuUpdater skip the move sound and tells key-repeat
        // that nothing changed.
        if (pos == maximumSelection) return false;

        pos++;
        RecalculateImages();
        return true;
    }

    public sealed override bool Up()
    {
        if (pos == minimumSelection) return false;

        pos--;
        RecalculateImages();
        return true;
    }

    protected sealed override void RecalculateImages()
    {
        // Every slot is reset first, so exactly one slot ends up highlighted with its wave
        // switcher open.
        for (var i = 0; i < slots.Length; i++)
        {
            var slot = slots[i];
            slot.selection.sprite = defaultSprite;
            slot.waveSwitcher.open = false;
        }

        var selected = slots[(int)pos];
        selected.selection.sprite = selectedSprite;
        selected.waveSwitcher.open = true;
    }
}
