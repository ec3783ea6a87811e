/*
 * While enabled, invokes the next event in the array every duration seconds, cycling through the
 * array.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class PeriodicEvents : MonoBehaviour {
    [SerializeField]
    private float duration;
    [SerializeField]
    private UltEvent[] periodicEvents;

    private Coroutine running;

    private void OnEnable() {
        running = StartCoroutine(Running());
    }

    private IEnumerator Running() {
        // With 3 events the order is 0,1,2,0,1,…, and each enable starts again from the first
        // event.
        for(int i = 0; ; ) {
            yield return new WaitForSeconds(duration);
            periodicEvents[i].Invoke();
            if(++i == periodicEvents.Length)
                i = 0;
        }
    }

    private void OnDisable() {
        StopCoroutine(running);
    }
}
