/*
 * Shows a list of answer choices without pausing the game, filling the fixed button array from its
 * end. With 5 buttons and 3 choices, offset is 2, so buttons 2 to 4 show choices and 0 to 1 are
 * hidden. Up and Down move the highlight, and Confirm passes the chosen index to the stored
 * callback and leaves menu mode.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UltEvents;

public sealed class AnswerSelectionMenu : AbstractMenu
{
    [SerializeField] Image[] buttonFields;
    /// <summary>
    /// Index among the shown choices, not among buttonFields; offset converts it.
    /// </summary>
    uint choice;
    uint count;
    uint offset;
    Call selectCall;

    public sealed override bool isCloseable => false;

    protected sealed override bool pauseGame => false;

    protected override void ResetSelection()
    {
        choice = 0;
    }

    protected sealed override void RecalculateImages()
    {
        for (int i = 0; i < buttonFields.Length; ++i)
        {
            buttonFields[i].color = defaultColor;
        }

        // choice counts from the first visible button, hence offset plus choice.
        buttonFields[offset + choice].color = selectedColor;
    }

    public void Activate(Call call, string[] choices)
    {
        selectCall = call;
        count = (uint) choices.Length;
        // Choices fill the last count buttons, so unused buttons sit at the front.
        offset = (uint) buttonFields.Length - count;

        for (uint i = 0; i < count; ++i)
        {
            var image = buttonFields[offset + i];
            image.gameObject.SetActive(true);
            var text = image.GetComponentInChildren<TextMeshProUGUI>();
            text.text = choices[i];
        }

        for (uint i = 0; i < offset; ++i)
        {
            buttonFields[i].gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
    }

    public sealed override bool Confirm()
    {
        // Callback receives the zero-based choice index before the menu hides itself.
        selectCall.Invoke(choice);
        gameObject.SetActive(false);
        // Clears current directly instead of going through CloseSingle, so no parent is restored
        // and no close sound plays.
        current = null;
        PlayerController.SetMenu(false);
        return true;
    }

    public sealed override bool Down()
    {
        if (choice >= count - 1)
        {
            return false;
        }

        ++choice;
        RecalculateImages();
        return true;
    }

    public sealed override bool Up()
    {
        if (choice <= 0)
        {
            return false;
        }

        --choice;
        RecalculateImages();
        return true;
    }

    public delegate void Call(uint choice);
}
