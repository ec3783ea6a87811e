/*
 * Runs the pause menu as one list of buttons. The first `menus.Length` entries open submenus, the
 * next entry reloads the save, and any later entry loads a scene by build index after a fade.
 * `resetPos` lets the cursor return to the same button when a submenu closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public sealed class PauseSelectionMenu : AbstractMenu
{
    [UnityEngine.HideInInspector] public bool resetPos = true;
    [SerializeField] private Image[] buttonFields;
    [SerializeField] private AbstractMenu[] menus;

    private int selected;

    protected override void ResetSelection()
    {
        // The flag is used up by one reset and then set back to true, so only the reopening right
        // after OpenSubMenu keeps the selection.
        if (resetPos)
        {
            selected = 0;
        }
        resetPos = true;
    }

    protected sealed override void RecalculateImages()
    {
        for (var i = 0; i < buttonFields.Length; i++)
        {
            buttonFields[i].color = defaultColor;
        }
        // Assumes `selected` is within `buttonFields`, which Up and Down ensure.
        buttonFields[selected].color = selectedColor;
    }

    private void OpenSubMenu(AbstractMenu menu)
    {
        // This keeps the cursor on this button when the pause menu is shown again.
        resetPos = false;
        current.SetActive(false);
        menu.SetActive(true);
    }

    public sealed override bool Confirm()
    {
        if (selected < menus.Length)
        {
            OpenSubMenu(menus[selected]);
        }
        else if (selected == menus.Length)
        {
            PlayerInfo.Fade(Savegame.Reload);
        }
        else
        {
            PlayerInfo.Fade(Reloader);

            void Reloader()
            {
                PlayerInfo.FinishPixelmode();
                // Entries after the reload button map to build indices from 0. With 3 menus, entry
                // 4 loads scene 0 and entry 5 loads scene 1.
                SceneManager.LoadScene(selected - menus.Length - 1);
            }
        }
        return true;
    }

    public sealed override bool Down()
    {
        if (selected >= (buttonFields.Length - 1))
            return false;

        selected += 1;
        RecalculateImages();
        return true;
    }

    public sealed override bool Up()
    {
        if (selected <= 0)
            return false;

        selected -= 1;
        RecalculateImages();
        return true;
    }
}
