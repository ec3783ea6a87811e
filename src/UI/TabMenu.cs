/*
 * AbstractMenu that hosts several TabInfo menus, shows only the current tab's menu and routes
 * input to it. Awake keeps the tabs available in the current game type and lays out their dots
 * centered on the container. Left and Right go to the current tab's menu first and change tabs
 * only when it declines and tabLeftRight is set, while TabLeft and TabRight always try to change
 * tabs. The cycle flag decides whether switching wraps at the ends.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public sealed class TabMenu : AbstractMenu {
    [SerializeField]
    private bool cycle = true, tabLeftRight;
    [SerializeField]
    private TabInfo[] tabInfos;
    [SerializeField]
    private Image dot;
    [SerializeField]
    private RectTransform dotContainer;
    [SerializeField]
    private float dotOffset = 30;

    /// <summary>
    /// Index into activeTabInfos, not into tabInfos.
    /// </summary>
    private uint tab;
    private TabInfo[] activeTabInfos;

    private void Awake() {
        RefreshTabs();
        var n = activeTabInfos.Length;
        for(uint i = 0; i < n; i++) {
            // With n = 3 and dotOffset 30 the offsets are -30, 0 and 30; with n = 4 they are -45,
            // -15, 15 and 45.
            var offset = (i - (n - 1) / 2.0f) * dotOffset;
            activeTabInfos[i].Init(dot, dotContainer, offset);
        }
    }

    public void RefreshTabs() {
        // FindAll keeps the inspector order, so tab indices follow it.
        activeTabInfos = Array.FindAll(tabInfos, tabInfo => tabInfo.AvailableInGameMode());
    }

    protected override void ResetSelection() {
        // Shows the current tab's menu.
        activeTabInfos[tab].ShowMenu(true);
    }

    private void OnDisable() {
        // Hides the current tab's menu when the whole tab menu is disabled.
        activeTabInfos[tab].ShowMenu(false);
    }

    private uint NextTab() {
        uint tab = this.tab;
        // With 3 tabs, tab 2 becomes 3, which wraps to 0.
        if (++tab == activeTabInfos.Length)
            tab = 0;
        return tab;
    }

    private uint PrevTab() {
        uint tab = this.tab;
        // With 3 tabs, tab 0 is first set to 3, then decremented to 2.
        if (tab == 0)
            tab = (uint) activeTabInfos.Length;
        tab--;
        return tab;
    }

    private void ResetDots() {
        foreach(var tabInfo in activeTabInfos)
            tabInfo.SetHighlight(false);
    }

    public void SetTab(uint tab) {
        // Only stores the index; menus and dots are not updated here.
        this.tab = tab;
    }

    protected sealed override void RecalculateImages() {
        // Clearing every dot first leaves exactly the current tab's dot highlighted.
        ResetDots();
        activeTabInfos[tab].SetHighlight(true);
    }

    public sealed override bool Confirm() {
        var result = activeTabInfos[tab].ConfirmMenu();
        // The dots are redrawn after the tab's menu has handled the confirm.
        RecalculateImages();
        return result;
    }

    public sealed override bool Press() {
        return activeTabInfos[tab].PressMenu();
    }

    public sealed override bool Release() {
        return activeTabInfos[tab].ReleaseMenu();
    }

    public override bool exitPad => activeTabInfos[tab].exitPad;

    public sealed override bool Down() {
        return activeTabInfos[tab].MenuDown();
    }

    public sealed override bool Up() {
        return activeTabInfos[tab].MenuUp();
    }

    private bool ChooseTabLeft(TabInfo tabInfo) {
        // At the first tab without cycle, returning false tells the caller nothing changed.
        if (tab == 0 && !cycle)
            return false;
        tab = PrevTab();
        // The old tab's menu is hidden before the new one is shown, then this menu is made current
        // and the dots are redrawn.
        tabInfo.ShowMenu(false);
        tabInfo = activeTabInfos[tab];
        tabInfo.ShowMenu(true);
        current = this;
        RecalculateImages();
        return true;
    }

    public sealed override bool TabLeft() {
        return ChooseTabLeft(activeTabInfos[tab]);
    }

    public sealed override bool Left() {
        var tabInfo = activeTabInfos[tab];
        // Short-circuiting lets the inner menu take the input first; the tab changes only when it
        // returns false and tabLeftRight is set.
        return tabInfo.MenuLeft() || tabLeftRight && ChooseTabLeft(tabInfo);
    }

    private bool ChooseTabRight(TabInfo tabInfo) {
        // Mirrors ChooseTabLeft: at the last tab without cycle it returns false.
        if (tab == activeTabInfos.Length - 1 && !cycle)
            return false;
        tab = NextTab();
        tabInfo.ShowMenu(false);
        tabInfo = activeTabInfos[tab];
        tabInfo.ShowMenu(true);
        current = this;
        RecalculateImages();
        return true;
    }

    public sealed override bool TabRight() {
        return ChooseTabRight(activeTabInfos[tab]);
    }

    public sealed override bool Right() {
        var tabInfo = activeTabInfos[tab];
        // Same precedence as Left: the inner menu first, then an optional tab switch.
        return tabInfo.MenuRight() || tabLeftRight && ChooseTabRight(tabInfo);
    }

    public sealed override void Move(Vector2 mouse) {
        // Pointer and zoom input go only to the current tab's menu.
        activeTabInfos[tab].MenuMove(mouse);
    }

    public sealed override void Mouse(Vector2 mouse) {
        activeTabInfos[tab].MenuMouse(mouse);
    }

    public sealed override void Zoom(float zoom) {
        activeTabInfos[tab].MenuZoom(zoom);
    }
}
