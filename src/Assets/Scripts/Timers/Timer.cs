/*
 * Counts down whole seconds in a coroutine, playing tick while running and end when done. Only one
 * run at a time is tracked.
 */
using System.Collections;
using UnityEngine;
using UltEvents;

public sealed class Timer : MonoBehaviour {
    [SerializeField] int time = 0;
    [SerializeField] AudioSource tick = null;
    [SerializeField] AudioSource end = null;
    [SerializeField] UltEvent startTimer = null;
    [SerializeField] UltEvent endTimer = null;

    Coroutine runningTimer = null;

    /// <summary>
    /// Ignored while a run is active; StartNewTimer and RestartTimer replace the running one
    /// instead.
    /// </summary>
    public void StartTimer() {
        if (runningTimer != null) {
            return;
        }

        runningTimer = StartCoroutine(RunningTimer(time));
    }

    public void StartNewTimer(int time) {
        if (runningTimer != null) {
            StopCoroutine(runningTimer);
        }

        runningTimer = StartCoroutine(RunningTimer(time));
    }

    public void RestartTimer() {
        if (runningTimer != null) {
            StopCoroutine(runningTimer);
        }

        runningTimer = StartCoroutine(RunningTimer(time));
    }

    public void StopTimer() {
        if (runningTimer == null) {
            return;
        }

        // Stopping early skips the end sound and endTimer.
        StopCoroutine(runningTimer);
        runningTimer = null;
        tick.Stop();
    }

    IEnumerator RunningTimer(int time) {
        // Fires on every start or restart, including runs that replace an earlier one.
        startTimer.Invoke();

        tick.Play();

        yield return new WaitForSeconds(time);

        tick.Stop();
        end.Play();

        endTimer.Invoke();

        // Clears the handle so that StartTimer works again.
        runningTimer = null;
    }
}
