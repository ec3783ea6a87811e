/*
 * Fires onEnter and onExit when one specific collider enters or leaves this trigger, optionally
 * skipping the first entry after each enable.
 */
using UltEvents;
using UnityEngine;

public sealed class ObjectTriggerEvents : MonoBehaviour {
    [SerializeField]
    private Collider collider;
    [SerializeField]
    private UltEvent onEnter, onExit;
    [SerializeField]
    private bool ignoreFirst;

    private bool triggered;

    private void OnDisable() {
        // Clearing the flag makes the first entry after the next enable be skipped again.
        triggered = false;
    }

    private void OnTriggerEnter(Collider col) {
        if(col != collider)
            return;
        // The skipped entry still gets its matching onExit when the collider leaves.
        if(ignoreFirst && !triggered) {
            triggered = true;
            return;
        }
        onEnter.Invoke();
    }

    private void OnTriggerExit(Collider col) {
        if(col != collider)
            return;
        onExit.Invoke();
    }
}
