/*
 * While enabled, invokes an event again and again with a random delay between minDuration and
 * maxDuration, optionally once immediately as well.
 */
using System;
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class PeriodicEvent : MonoBehaviour {
    [SerializeField]
    private float minDuration, maxDuration;
    [SerializeField]
    private UltEvent periodicEvent;
    [SerializeField]
    private bool invokeBeforeWaiting;

    /// <summary>
    /// Kept so OnDisable can stop this loop; a later enable starts a new loop, including the
    /// immediate invoke.
    /// </summary>
    private Coroutine running;

    private void OnEnable() {
        running = StartCoroutine(Running());
    }

    private IEnumerator Running() {
        if(invokeBeforeWaiting)
            periodicEvent.Invoke();
 
        while(true) {
            // A new wait is built each time because each delay is drawn separately.
            yield return new WaitForSeconds(UnityEngine.Random.Range(minDuration, maxDuration));
            periodicEvent.Invoke();
        }
    }

    private void OnDisable() {
        StopCoroutine(running);
    }
}
