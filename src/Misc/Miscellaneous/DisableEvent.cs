/*
 * Invokes an UltEvent each time the component is disabled.
 */
using UltEvents;
using UnityEngine;

public sealed class DisableEvent : MonoBehaviour {
    [SerializeField]
    private UltEvent disableEvent;

    private void OnDisable() {
        disableEvent.Invoke();
    }
}
