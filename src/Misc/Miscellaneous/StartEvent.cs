/*
 * Waits delay seconds after Start, then invokes the event once.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class StartEvent : MonoBehaviour {
    [SerializeField]
    private UltEvent startEvent;
    [SerializeField]
    private float delay;

    private IEnumerator Start() {
        yield return new WaitForSeconds(delay);
        startEvent.Invoke();
    }
}
