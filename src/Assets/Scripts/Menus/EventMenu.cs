/*
 * A menu that cannot be closed; confirming or tabbing left or right all run the configured event
 * and report it as handled, closing runs the event too, and the pause field decides whether the
 * game pauses.
 */
using UltEvents;
using UnityEngine;

public sealed class EventMenu : AbstractMenu {
    [SerializeField] private UltEvent onConfirm = null;
    [SerializeField] private bool pause = false;

    protected sealed override bool pauseGame => pause;

    public sealed override bool isCloseable => false;

    public sealed override bool Confirm() {
        onConfirm.Invoke();
        return true;
    }
    
    public sealed override bool TabLeft() {
        return Confirm();
    }
    
    public sealed override bool TabRight() {
        return Confirm();
    }
    
    protected sealed override void OnClose() {
        Confirm();
    }
}
