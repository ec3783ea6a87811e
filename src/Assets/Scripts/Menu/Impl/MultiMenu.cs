/*
 * Joins four LevelSelectionMenu panels into a two-by-two grid and acts as the one current menu.
 * Input goes to the quadrant picked by `currentTop` and `currentLeft`. When that quadrant refuses
 * a move at its edge, its highlight is cleared and the neighbouring quadrant takes over. Moves
 * always report success, so the move sound always plays.
 */
using UnityEngine;

public sealed class MultiMenu : AbstractMenu
{
    [SerializeField] private LevelSelectionMenu topLeft, bottomLeft, topRight, bottomRight;

    /// <summary>
    /// All four panels are cleared before the highlight is placed in the top-left panel's first
    /// entry.
    /// </summary>
    protected override void ResetSelection()
    {
        topLeft.ClearImages();
        bottomLeft.ClearImages();
        topRight.ClearImages();
        bottomRight.ClearImages();
        currentTop = true;
        currentLeft = true;
        topLeft.SelectFirst();
    }

    private bool currentTop = true;
    private bool currentLeft = true;

    public sealed override bool Confirm()
    {
        return currentMenu.Confirm();
    }

    private LevelSelectionMenu currentMenu
    {
        get {
            if (currentLeft)
            {
                return currentTop ? topLeft : bottomLeft;
            }
            return currentTop ? topRight : bottomRight;
        }
    }

    public sealed override bool Down()
    {
        var current = currentMenu;
        if (!current.Down())
        {
            current.ClearImages();
            // Down past the edge toggles between top and bottom, so it wraps from the bottom panel
            // back to the top one, and the new panel starts at its first entry.
            Utilities.Toggle(ref currentTop);
            currentMenu.SelectFirst();
        }
        return true;
    }

    public sealed override bool Up()
    {
        var current = currentMenu;
        if (!current.Up())
        {
            current.ClearImages();
            Utilities.Toggle(ref currentTop);
            // Going up enters the other panel at its last entry, so the cursor seems to continue
            // upward.
            currentMenu.SelectLast();
        }
        return true;
    }

    public sealed override bool Left()
    {
        var current = currentMenu;
        if (!current.Left())
        {
            current.ClearImages();
            // The visible row is read before the switch so that the same row is selected in the
            // other column.
            int index = current.index;
            Utilities.Toggle(ref currentLeft);
            currentMenu.SelectIndex(index);
        }
        return true;
    }

    public sealed override bool Right()
    {
        var current = currentMenu;
        if (!current.Right())
        {
            current.ClearImages();
            int index = current.index;
            Utilities.Toggle(ref currentLeft);
            currentMenu.SelectIndex(index);
        }
        return true;
    }
}
