/*
 * One tab of a TabMenu. It wraps an AbstractMenu and forwards input to it, owns an optional
 * indicator dot, and declares which game types it appears in. TabMenu keeps only tabs whose
 * AvailableInGameMode is true, calls Init to spawn their dots, toggles SetHighlight on the current
 * tab, and routes navigation through the Menu methods here.
 */
using System;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;

public sealed class TabInfo : MonoBehaviour {
    /// <summary>
    /// One flag per GameType; all three default to true so a new tab shows everywhere.
    /// </summary>
    [Serializable]
    private struct GameModes {
        public bool isDefault, isDemo, isBeta;
    }

    [SerializeField]
    private AbstractMenu menu;
    [SerializeField]
    private Color highlightColor = new Color(0.996078f, 0.894118f, 0.184314f);
    [SerializeField]
    private GameModes gameModes = new GameModes() {
        isDefault = true,
        isDemo = true,
        isBeta = true
    };
    [SerializeField]
    private Sprite sprite;

    private Image dot;

    /// <summary>
    /// Without a sprite no dot is made, and SetHighlight later does nothing for this tab. Otherwise
    /// a copy of the template dot is placed under parent, shifted along x by offset.
    /// </summary>
    public void Init(Image dot, RectTransform parent, float offset) {
        if (!sprite)
            return;

        this.dot = Instantiate(dot, parent);
        this.dot.rectTransform.anchoredPosition = Vector2.right * offset;
        this.dot.sprite = sprite;
    }

    public void SetHighlight(bool on) {
        // Tabs without a dot return early.
        if (!dot) return;

        dot.color = on ? highlightColor : Color.white;
    }

    public bool AvailableInGameMode() {
        // Any game type not listed makes the tab unavailable.
        switch(Settings.gameType) {
            case GameType.Default:
                return gameModes.isDefault;
            case GameType.Demo:
                return gameModes.isDemo;
            case GameType.Beta:
                return gameModes.isBeta;
            default:
                return false;
        }
    }

    /// <summary>
    /// The methods below forward straight to the wrapped menu and return its result unchanged,
    /// letting TabMenu tell whether the inner menu handled the input.
    /// </summary>
    public void ShowMenu(bool active) {
        menu.SetActive(active);
    }

    public bool ConfirmMenu() {
        return menu.Confirm();
    }

    public bool PressMenu() {
        return menu.Press();
    }

    public bool ReleaseMenu() {
        return menu.Release();
    }

    public bool exitPad => menu.exitPad;

    public bool MenuLeft() {
        return menu.Left();
    }

    public bool MenuRight() {
        return menu.Right();
    }

    public bool MenuUp() {
        return menu.Up();
    }

    public bool MenuDown() {
        return menu.Down();
    }

    public void MenuMove(Vector2 mouse){
        menu.Move(mouse);
    }

    public void MenuMouse(Vector2 mouse) {
        menu.Mouse(mouse);
    }

    public void MenuZoom(float zoom) {
        menu.Zoom(zoom);
    }
}
