/*
 * A menu that never pauses the game and cannot be closed, and that runs its configured event when
 * confirmed.
 */
using UltEvents;
using UnityEngine;

public sealed class EndMenu : AbstractMenu {
    [SerializeField] private UltEvent onConfirm = null;
    [SerializeField] private bool pause = false;

    protected sealed override bool pauseGame => false;

    public sealed override bool isCloseable => false;

    public sealed override bool Confirm() {
        onConfirm.Invoke();
        return true;
    }
}
