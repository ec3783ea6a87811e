/*
 * Base for menus that stack through the static current reference and each menu's parent link.
 * Enabling a main menu pushes it onto the stack and, unless pauseGame is overridden to false,
 * pauses time and audio. CloseSingle pops one level and shows the parent again, or resumes play
 * when the last menu closes. CloseAll walks the whole parent chain. Subclasses override the input
 * methods and return true when they used the input.
 */
using UnityEngine;

public abstract class AbstractMenu : Translatable
{
    /// <summary>
    /// Top of the open menu stack; null while no main menu is open.
    /// </summary>
    public static AbstractMenu current;
    [SerializeField] protected Color defaultColor = Color.black;
    [SerializeField] protected Color selectedColor = Color.green;
    [SerializeField] protected Color activeColor = Color.red;
    [SerializeField] protected Color inactiveColor = Color.gray;
    [SerializeField] bool isMainMenu = true;

    /// <summary>
    /// Menu that was current when this one was enabled; CloseSingle shows it again and makes it
    /// current.
    /// </summary>
    AbstractMenu parent;

    /// <summary>
    /// Object hidden and shown on close; subclasses can point this at a wrapper instead of this
    /// object.
    /// </summary>
    protected virtual GameObject container => gameObject;

    public override void ReloadText() { }

    protected virtual bool pauseGame => true;

    void OnEnable()
    {
        if (pauseGame)
        {
            Time.timeScale = 0.0f;
            AudioListener.pause = true;
        }

        // Only main menus join the stack; other menus enable without touching current or parent.
        if (isMainMenu)
        {
            parent = current;
            PlayerInfo.UnloadUnusedAssets();
            current = this;
            PlayerController.SetMenu(true);
        }

        // Selection is reset before images are recalculated so highlights match the fresh
        // selection.
        ResetSelection();
        RecalculateImages();
    }

    protected virtual void ResetSelection() { }

    protected virtual void RecalculateImages() { }

    /// <summary>
    /// Input handlers return true when the menu used the input; the base class uses none of it.
    /// </summary>
    public virtual bool Up() => false;
    public virtual bool Down() => false;
    public virtual bool Left() => false;
    public virtual bool Right() => false;
    public virtual bool TabLeft() => false;
    public virtual bool TabRight() => false;
    public virtual bool Confirm() => false;
    public virtual bool Press() => false;
    public virtual bool Release() => false;
    public virtual bool isCloseable => true;
    public virtual bool exitPad => false;
    public virtual void Move(Vector2 movement) { }
    public virtual void Mouse(Vector2 mouse) { }
    public virtual void Zoom(float zoom) { }

    protected virtual void OnClose() { }

    public void Close()
    {
        OnClose();
    }

    public void CloseSingle()
    {
        // With a parent, only one level is popped and the game stays paused.
        if (parent)
        {
            parent.container.SetActive(true);

            if (current == this)
            {
                current = parent;
            }

            parent = null;
        }
        else if (PlayerInfo.GetPlayer() != null)
        {
            // Last menu closed with a player present: resume time and audio, lock the cursor and
            // leave menu mode.
            Time.timeScale = 1.0f;
            AudioListener.pause = false;
            Cursor.lockState = CursorLockMode.Locked;
            PlayerInfo.UnloadUnusedAssets();
            current = null;
            PlayerController.SetMenu(false);
        }
        else
        {
            // No parent and no player: nothing is hidden and no sound plays.
            return;
        }

        container.SetActive(false);

        // Non-closeable menus are hidden but skip their OnClose hook.
        if (isCloseable)
        {
            OnClose();
        }

        MenuUpdater.self.Play(MenuUpdater.self.audioClips.close);
    }

    public void CloseAll()
    {
        Time.timeScale = 1.0f;
        AudioListener.pause = false;
        Cursor.lockState = CursorLockMode.Locked;

        // Pops every menu down the parent chain, hiding each and clearing its link; current must
        // be non-null on entry because the body runs before the test.
        do
        {
            current.container.SetActive(false);
            var p = current.parent;
            current.parent = null;

            if (current.isCloseable)
            {
                current.OnClose();
            }

            current = p;
        }
        while (current);

        PlayerInfo.UnloadUnusedAssets();
        current = null;
        PlayerController.SetMenu(false);
        MenuUpdater.self.Play(MenuUpdater.self.audioClips.close);
    }

    public void SetActive(bool active)
    {
        container.SetActive(active);
    }
}
