/*
 * Invokes one UltEvent on every enable and another on every disable.
 */
using UltEvents;
using UnityEngine;

public sealed class EnableEvents : MonoBehaviour {
    [SerializeField]
    private UltEvent enableEvent;
    [SerializeField]
    private UltEvent disableEvent;

    private void OnEnable() {
        enableEvent.Invoke();
    }

    private void OnDisable() {
        disableEvent.Invoke();
    }
}
