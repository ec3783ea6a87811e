/*
 * Shows a scrollable list of level savegames, grouped into titled lists, through a fixed number of
 * visible slots. Three values are shared across all methods: `listIndex` picks the group, `offset`
 * scrolls within it, and `pos` is the highlighted visible row, so the chosen scene is `scenes[pos
 * + offset]`. Every navigation method updates those three values and then calls RecalculateImages,
 * which rebuilds the slot texts and arrows through ClearImages. Confirm loads the chosen savegame
 * and, after a fade, reloads scene 2. MultiMenu also drives this class from outside through
 * SelectFirst, SelectLast, SelectIndex and `index`.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public sealed class LevelSelectionMenu : AbstractMenu
{
    [SerializeField] private bool closable = true;
    [SerializeField] private Fader fader;
    [SerializeField] private FileMenuButton[] levelSlots;
    [SerializeField] private GameObject upArrow, downArrow;
    [SerializeField] private TextMeshProUGUI title;

    private int pos;
    [Serializable] private struct SceneList
    {
        public string title;
        public Savegame[] scenes;
    }
    [SerializeField] private SceneList[] sceneLists;
    private Savegame[] scenes => sceneLists[listIndex].scenes;

    private int listIndex;
    private int offset;

    /// <summary>
    /// This is the visible row, not the scene index; MultiMenu uses it to keep the same row when it
    /// moves between columns.
    /// </summary>
    public int index => pos;
    public override bool isCloseable => closable;

    public void ClearImages()
    {
        title.text = sceneLists[listIndex].title;

        // The numbers run on across the lists. For example, with a first list of 5 scenes,
        // listIndex 1 and offset 2, counter is 3 + 5 = 8, so the top slot shows "8.", which is the
        // 8th scene overall.
        int counter = offset + 1;
        for (int i = 0; i < listIndex; i++)
        {
            counter += sceneLists[i].scenes.Length;
        }

        for (int i = 0; i < levelSlots.Length; i++)
        {
            var slot = levelSlots[i];
            slot.selection.color = defaultColor;
            // Slots past the end of a short list are hidden rather than left blank.
            if (i + offset >= scenes.Length)
            {
                slot.gameObject.SetActive(false);
            }
            else
            {
                slot.text.text = $"{counter + i}. " + scenes[i + offset].description;
                slot.gameObject.SetActive(true);
            }
        }

        // The up arrow shows when the list is scrolled or an earlier list exists; the down arrow
        // shows when more scenes lie below or a later list exists.
        upArrow.SetActive(offset > 0 || listIndex > 0);
        downArrow.SetActive(listIndex < sceneLists.Length - 1 || (offset + levelSlots.Length) < scenes.Length);
    }

    protected sealed override void RecalculateImages()
    {
        ClearImages();
        levelSlots[pos].selection.color = selectedColor;
    }

    public sealed override bool Confirm()
    {
        // The savegame is loaded before the fade, so the reload in Reloader picks up the new
        // state.
        scenes[pos + offset].LoadInto();

        // The fader is optional; when it is unassigned the fade goes through PlayerInfo instead.
        if (fader)
        {
            fader.Fade(Reloader);
        }
        else
        {
            PlayerInfo.Fade(Reloader);
        }

        return true;

        void Reloader()
        {
            PlayerInfo.blocked = false;
            PlayerInfo.FinishPixelmode();
            SceneManager.LoadScene(2);
        }
    }

    public sealed override bool Down()
    {
        // The last scene of the list is selected, so the cursor moves to the start of the next
        // list, or Down fails on the final list.
        if (pos + offset + 1 >= scenes.Length)
        {
            if (listIndex == sceneLists.Length - 1) return false;

            listIndex++;
            pos = offset = 0;
            RecalculateImages();
            return true;
        }
        // At the bottom slot the view scrolls by one, so the highlight stays on the last row.
        if ((pos + 1) >= levelSlots.Length)
        {
            offset++;
        }
        else
        {
            pos++;
        }

        RecalculateImages();
        return true;
    }

    public sealed override bool Up()
    {
        if (pos == 0)
        {
            // At the top row the view scrolls up when it can; otherwise the cursor jumps to the
            // last scene of the previous list.
            if (offset > 0)
            {
                offset--;
            }
            else
            {
                if (listIndex == 0) return false;

                listIndex--;
                // The cursor lands on the last scene of the previous list. For example, with 4
                // slots and 10 scenes, pos becomes 3 and offset becomes 6, which selects scene 9;
                // with 2 scenes, pos becomes 1 and offset 0.
                pos = Math.Min(levelSlots.Length, scenes.Length) - 1;
                offset = (scenes.Length - 1) - pos;
                RecalculateImages();
                return true;
            }
        }
        else
        {
            pos--;
        }

        RecalculateImages();
        return true;
    }

    public sealed override bool Left()
    {
        // Left works in three stages: it pages up by a full slot count (clamped to 0), then jumps
        // to the top row, then moves to the end of the previous list.
        if (offset > 0)
        {
            offset -= levelSlots.Length;
            if (offset < 0) offset = 0;
            RecalculateImages();
            return true;
        }
        else if (pos > 0)
        {
            pos = 0;
            RecalculateImages();
            return true;
        }

        if (listIndex == 0) return false;

        listIndex--;
        pos = Math.Min(levelSlots.Length, scenes.Length) - 1;
        offset = scenes.Length - 1 - pos;
        RecalculateImages();
        return true;
    }

    public sealed override bool Right()
    {
        // This is negative when the list has fewer scenes than slots, so paging is skipped and
        // only the jump to the last row applies. With 10 scenes and 4 slots, maxOffset is 6, so an
        // offset of 4 pages to 8 and is clamped to 6.
        int maxOffset = scenes.Length - levelSlots.Length;
        if (offset < maxOffset)
        {
            offset += levelSlots.Length;
            if (offset > maxOffset) offset = maxOffset;
            RecalculateImages();
            return true;
        }
        else if (pos < Math.Min(levelSlots.Length, scenes.Length) - 1)
        {
            pos = Math.Min(levelSlots.Length, scenes.Length) - 1;
            RecalculateImages();
            return true;
        }

        if (listIndex + 1 == sceneLists.Length) return false;

        listIndex++;
        pos = offset = 0;
        RecalculateImages();
        return true;
    }

    /// <summary>
    /// Selects the first scene of the current list without changing listIndex.
    /// </summary>
    public void SelectFirst()
    {
        pos = 0;
        offset = 0;
        RecalculateImages();
    }

    public void SelectLast()
    {
        pos = Math.Min(levelSlots.Length, scenes.Length) - 1;
        offset = scenes.Length - 1 - pos;
        RecalculateImages();
    }

    /// <summary>
    /// Only the visible row changes; offset and listIndex keep their values.
    /// </summary>
    public void SelectIndex(int index)
    {
        pos = index;
        RecalculateImages();
    }
}
