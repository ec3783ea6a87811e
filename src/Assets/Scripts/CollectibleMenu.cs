/*
 * Collectible overview menu whose selection is the pair selectionType and pos across five grids: a
 * butterfly grid skip columns wide, gems, top quests, center quests and outfits. Each arrow method
 * moves pos within a grid or hands it to a neighbouring grid. RecalculateImages then redraws every
 * highlight and calls RefreshText for the selected entry. Confirm first pages through multi-page
 * dialog text and otherwise equips an unlocked outfit. Enabling the menu refreshes the quest
 * entries, heart containers and lives.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public sealed class CollectibleMenu : AbstractMenu
{
    /// <summary>
    /// Which grid holds the selection; pos indexes into that grid's entry array.
    /// </summary>
    enum SelectionType
    {
        Butterflies,
        Gems,
        Outfits,
        TopQuests,
        CenterQuests
    }

    [SerializeField] ButterflyEntry[] butterflies;
    [SerializeField] GemEntry[] gems;
    [SerializeField] OutfitEntry[] outfits;
    [SerializeField] QuestEntry[] topQuests;
    [SerializeField] QuestEntry[] centerQuests;
    /// <summary>
    /// Butterflies per row; navigation treats pos / skip as the row and pos % skip as the column.
    /// </summary>
    [SerializeField] uint skip = 10;
    /// <summary>
    /// UV rect applied to a delivered butterfly's icon, showing a sub-region of its texture.
    /// </summary>
    [SerializeField] Rect rect = new Rect(0, 0.5f, 0.5f, 0.5f);
    [SerializeField] string outfitFile;
    [SerializeField] string defaultButterflyPath;
    [SerializeField] Texture hiddenIcon;
    [SerializeField] Texture unknownIcon;
    [SerializeField] GameObject[] heartContainers;
    [SerializeField] GameObject[] lives;
    SelectionType selectionType = SelectionType.Outfits;
    uint pos;
    /// <summary>
    /// Current page in dialog.entries for the shown text.
    /// </summary>
    uint textIndex;
    [SerializeField] ParsedDialogData dialog;
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] GameObject textButton;
    [SerializeField] Sprite butterflyUnlockedHighlight;

    protected sealed override void ResetSelection()
    {
        foreach (var entry in topQuests)
        {
            entry.Refresh();
        }

        foreach (var entry in centerQuests)
        {
            entry.Refresh();
        }

        // Shows the first heartCount heart icons and hides the rest up to ten, so the array needs
        // at least ten elements.
        byte heartCount = Savegame.self.heartContainerCount;

        for (int i = 0; i < heartCount; ++i)
        {
            heartContainers[i].SetActive(true);
        }

        for (int i = heartCount; i < 10; ++i)
        {
            heartContainers[i].SetActive(false);
        }

        // Lives use the same show-first-N scheme with the main player's current lives.
        byte livesCount = PlayerInfo.GetMainPlayer().damageable.currentLives;

        for (int i = 0; i < livesCount; ++i)
        {
            lives[i].SetActive(true);
        }

        for (int i = livesCount; i < 10; ++i)
        {
            lives[i].SetActive(false);
        }
    }

    void LoadDialogText(string path)
    {
        // An empty path clears the text and hides the page button.
        if (path == "")
        {
            text.text = "";
            textButton.SetActive(false);
            return;
        }

        // Loads the dialog and shows its first entry; the page button appears only when more
        // entries follow.
        dialog.RefreshPath(path, name);
        textIndex = 0;
        text.text = dialog.entries[0].text;
        textButton.SetActive(dialog.entries.Length > 1);
    }

    void RefreshText()
    {
        switch (selectionType)
        {
            case SelectionType.Butterflies:
                var butterfly = butterflies[pos];

                // Butterfly ids in the save are one-based, hence pos + 1; uncollected ones show
                // ???.
                if (!Savegame.self.activated.Contains(Fuchs.collectContext, pos + 1))
                {
                    text.text = "???";
                    textButton.SetActive(false);
                    break;
                }

                // Collected but undelivered butterflies show the shared default dialog instead of
                // their own.
                bool delivered = Savegame.self.activated.Contains(Fuchs.deliveredContext, pos + 1);
                LoadDialogText(delivered ? butterfly.dialogPath : defaultButterflyPath);
                break;
            case SelectionType.Gems:
                var gem = gems[pos];

                if (!gem.found)
                {
                    text.text = "???";
                    textButton.SetActive(false);
                    break;
                }

                LoadDialogText(gem.dialogPath);
                break;
            case SelectionType.Outfits:
                // An outfit counts as unlocked when its save value is above zero; outfit text
                // never pages, so the button is hidden.
                bool unlocked = Savegame.self.outfitInfos[pos].value > 0;
                textButton.SetActive(false);

                if (!unlocked)
                {
                    text.text = "???";
                    break;
                }

                // Outfit text comes from the translation table named by outfitFile under UI/,
                // looked up by the entry's key.
                text.text = Translation.Text("UI/" + outfitFile, outfits[pos].key, false);
                break;
            case SelectionType.TopQuests:
                textButton.SetActive(false);
                text.text = topQuests[pos].Text();
                break;
            case SelectionType.CenterQuests:
                textButton.SetActive(false);
                text.text = centerQuests[pos].Text();
                break;
        }
    }

    void RefreshImageHighlight(Image image, bool isSelected)
    {
        // Selected entries get a white tint and the others become fully transparent.
        image.color = isSelected ? Color.white : Color.clear;
    }

    protected sealed override void RecalculateImages()
    {
        for (uint i = 0; i < butterflies.Length; ++i)
        {
            var entry = butterflies[i];
            var isSelected = selectionType == SelectionType.Butterflies && i == pos;
            RefreshImageHighlight(entry.background, isSelected);
            // Icons go from hidden to unknown to the real texture as a butterfly is collected and
            // then delivered.
            var unlocked = Savegame.self.activated.Contains(Fuchs.collectContext, i + 1);

            if (unlocked)
            {
                var delivered = Savegame.self.activated.Contains(Fuchs.deliveredContext, i + 1);
                entry.icon.texture = delivered ? entry.texture : unknownIcon;

                // Only delivered butterflies get the sub-rect and the unlocked highlight sprite.
                if (delivered)
                {
                    entry.icon.uvRect = rect;
                    entry.background.sprite = butterflyUnlockedHighlight;
                }
            }
            else
            {
                entry.icon.texture = hiddenIcon;
            }
        }

        for (uint i = 0; i < gems.Length; ++i)
        {
            var entry = gems[i];
            bool isSelected = selectionType == SelectionType.Gems && i == pos;
            RefreshImageHighlight(entry.background, isSelected);
        }

        for (uint i = 0; i < topQuests.Length; ++i)
        {
            var entry = topQuests[i];
            bool isSelected = selectionType == SelectionType.TopQuests && i == pos;
            RefreshImageHighlight(entry.background, isSelected);
        }

        for (uint i = 0; i < centerQuests.Length; ++i)
        {
            var entry = centerQuests[i];
            bool isSelected = selectionType == SelectionType.CenterQuests && i == pos;
            RefreshImageHighlight(entry.background, isSelected);
        }

        for (uint i = 0; i < outfits.Length; ++i)
        {
            var entry = outfits[i];
            bool isSelected = selectionType == SelectionType.Outfits && i == pos;
            RefreshImageHighlight(entry.selected, isSelected);

            // Outfits also show an active or inactive tint for the worn outfit, plus their stars.
            var isActive = Savegame.self.currentOutfit == i;
            entry.active.color = isActive ? activeColor : inactiveColor;
            entry.RefreshStars(i);
        }

        // Text is refreshed last so it matches the selection the highlights just drew.
        RefreshText();
    }

    public sealed override bool Down()
    {
        switch (selectionType)
        {
            case SelectionType.Butterflies:
                {
                    // Moves down one row and stops at the last row: with skip 10 and 30
                    // butterflies, pos 25 would become 35, which is out of range, so Down returns
                    // false.
                    uint nextPos = pos + skip;

                    if (nextPos >= butterflies.Length)
                    {
                        return false;
                    }

                    pos = nextPos;
                    break;
                }
            case SelectionType.TopQuests:
                // Each top quest drops to a fixed target: 0 to the last butterfly of the first
                // row, 1 to gem 2, 2 and 3 to center quests 0 and 1, and 4 and 5 to outfits 0 and
                // 2.
                switch (pos)
                {
                    case 0:
                        selectionType = SelectionType.Butterflies;
                        pos = skip - 1;
                        break;
                    case 1:
                        selectionType = SelectionType.Gems;
                        pos = 2;
                        break;
                    case 2:
                    case 3:
                        selectionType = SelectionType.CenterQuests;
                        pos -= 2;
                        break;
                    case 4:
                    case 5:
                        selectionType = SelectionType.Outfits;
                        pos = (pos - 4) * 2;
                        break;
                }

                break;
            case SelectionType.Gems:
                // Among gems, 1 drops to 0 and 3 drops to 4; the other gems cannot go down.
                switch (pos)
                {
                    case 1:
                        pos = 0;
                        break;
                    case 3:
                        pos = 4;
                        break;
                    default:
                        return false;
                }

                break;
            default:
                return false;
        }

        RecalculateImages();
        return true;
    }

    public sealed override bool Up()
    {
        switch (selectionType)
        {
            case SelectionType.Butterflies:
                // The first row leaves for top quest 0; any other row moves up one row, so with
                // skip 10, pos 13 becomes 3.
                if (pos < skip)
                {
                    selectionType = SelectionType.TopQuests;
                    pos = 0;
                }
                else
                {
                    pos -= skip;
                }

                break;
            case SelectionType.Gems:
                // Gems climb 0, 1, 2 and 4, 3, 2; from gem 2, Up goes to top quest 1, the reverse
                // of Down.
                switch (pos)
                {
                    case 0:
                        pos = 1;
                        break;
                    case 4:
                        pos = 3;
                        break;
                    case 1:
                    case 3:
                        pos = 2;
                        break;
                    case 2:
                        selectionType = SelectionType.TopQuests;
                        pos = 1;
                        break;
                }

                break;
            case SelectionType.CenterQuests:
                selectionType = SelectionType.TopQuests;
                // Center quests 0 and 1 return to top quests 2 and 3.
                pos += 2;
                break;
            case SelectionType.Outfits:
                selectionType = SelectionType.TopQuests;
                // Integer division maps outfit 0 to top quest 4 and outfits 1 and 2 to top quest
                // 5.
                pos = 4 + (pos + 1) / 2;
                break;
            default:
                return false;
        }

        RecalculateImages();
        return true;
    }

    public sealed override bool Right()
    {
        switch (selectionType)
        {
            case SelectionType.Butterflies:
                // The last column crosses to gems by row: row 0 goes to gem 2, row 1 to gem 1, and
                // row 2 or later to gem 0. With skip 10, pos 19 is row 1 and lands on gem 1.
                if ((pos + 1) % skip == 0)
                {
                    selectionType = SelectionType.Gems;
                    uint line = pos / skip;
                    pos = line >= 2 ? 0 : 2 - line;
                }
                else
                {
                    pos++;
                }

                break;
            case SelectionType.Gems:
                // Gems 3 and 4 lead to the first center quest, gem 2 moves to 3, and gems 0 and 1
                // cross over to 4 and 3.
                if (pos > 2)
                {
                    selectionType = SelectionType.CenterQuests;
                    pos = 0;
                }
                else if (pos == 2)
                {
                    pos++;
                }
                else
                {
                    pos = 4 - pos;
                }

                break;
            case SelectionType.CenterQuests:
                // The last center quest continues into the first outfit.
                if (pos + 1 == centerQuests.Length)
                {
                    selectionType = SelectionType.Outfits;
                    pos = 0;
                }
                else
                {
                    pos++;
                }

                break;
            case SelectionType.TopQuests:
                // Top quests stop at their last entry, and outfits do the same below.
                if (pos + 1 == topQuests.Length)
                {
                    return false;
                }

                pos++;
                break;
            case SelectionType.Outfits:
                if (pos + 1 == outfits.Length)
                {
                    return false;
                }

                pos++;
                break;
        }

        RecalculateImages();
        return true;
    }

    public sealed override bool Left()
    {
        switch (selectionType)
        {
            case SelectionType.Butterflies:
                // The first column of a butterfly row cannot move left.
                if (pos % skip == 0)
                {
                    return false;
                }

                pos--;
                break;
            case SelectionType.Gems:
                // Gems 0 and 1 go to the last column of butterfly rows 2 and 1: skip * 3 - 1 and
                // skip * 2 - 1, which is 29 and 19 for skip 10.
                if (pos < 2)
                {
                    selectionType = SelectionType.Butterflies;
                    pos = skip * (3 - pos) - 1;
                }
                else if (pos == 2)
                {
                    pos--;
                }
                else
                {
                    // Gems 3 and 4 cross back to 1 and 0.
                    pos = 4 - pos;
                }

                break;
            case SelectionType.TopQuests:
                // pos is set one past the target so that the shared decrement lands on butterfly
                // skip - 1.
                if (pos == 0)
                {
                    selectionType = SelectionType.Butterflies;
                    pos = skip;
                }

                pos--;
                break;
            case SelectionType.CenterQuests:
                // The same one-past step lands on the last gem.
                if (pos == 0)
                {
                    selectionType = SelectionType.Gems;
                    pos = (uint) gems.Length;
                }

                pos--;
                break;
            case SelectionType.Outfits:
                // The same one-past step lands on the last center quest.
                if (pos == 0)
                {
                    selectionType = SelectionType.CenterQuests;
                    pos = (uint) centerQuests.Length;
                }

                pos--;
                break;
        }

        RecalculateImages();
        return true;
    }

    public sealed override bool Confirm()
    {
        // While dialog pages remain, Confirm pages forward instead of acting on the selection; the
        // button hides on the final page.
        if (textButton.activeSelf)
        {
            ++textIndex;

            if (textIndex == dialog.entries.Length - 1)
            {
                textButton.SetActive(false);
            }

            text.text = dialog.entries[textIndex].text;
            return true;
        }

        if (selectionType == SelectionType.Outfits)
        {
            // Only unlocked outfits can be equipped; equipping saves the index, refreshes the worn
            // outfit and redraws the active tints.
            bool isUnlocked = Savegame.self.outfitInfos[pos].value > 0;

            if (!isUnlocked)
            {
                return false;
            }

            Savegame.self.currentOutfit = (byte) pos;
            Inventory.RefreshOutfit();
            RecalculateImages();
            return true;
        }

        return false;
    }
}
