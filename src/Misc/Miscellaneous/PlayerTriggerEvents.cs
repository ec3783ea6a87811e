/*
 * Counts Enter and Exit calls made by other code, firing enter on the first and leave on the last.
 * Disabling clears the count and fires leave if anything was inside.
 */
using UltEvents;
using UnityEngine;

public sealed class PlayerTriggerEvents : MonoBehaviour {
    [SerializeField]
    private UltEvent enter, leave;

    private uint enterCount;

    private void Start() {
        Utilities.SetLayer(gameObject, "PlayerTriggerable", true);
    }

    public void Enter() {
        // Two Enter calls fire enter once; the second Exit fires leave.
        if(enterCount++ == 0)
            enter.Invoke();
    }

    public void Exit() {
        if(--enterCount == 0)
            leave.Invoke();
    }

    private void OnDisable() {
        if(enterCount == 0)
            return;
        enterCount = 0;
        leave.Invoke();
    }
}
