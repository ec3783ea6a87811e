/*
 * Freezes game time by setting Time.timeScale to 0 through one global coroutine, restoring the
 * earlier scale once unscaled time passes stopEnd; overlapping stops only push stopEnd later.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Hit stop: Stop freezes the game time for some real seconds.
/// </summary>
public static class TimeManager {
    private static Coroutine stopping;
    private static float stopEnd;
    private static float scaleBefore = 1f;

    public static void Stop(float duration) {
        if (duration <= 0f) {
            return;
        }

        float end = Time.unscaledTime + duration;
        if (stopping != null && Time.timeScale == 0f) {
            if (end > stopEnd) {
                stopEnd = end;
            }
            return;
        }

        // A zero scale with no running stop counts as a pause and is left alone.
        if (Time.timeScale == 0f) {
            return; // paused: nothing to stop
        }

        stopEnd = end;
        scaleBefore = Time.timeScale;
        Time.timeScale = 0f;
        stopping = Utilities.StartGlobalCoroutine(Stopping());
    }

    private static IEnumerator Stopping() {
        while (Time.unscaledTime < stopEnd) {
            yield return null;
        }
        Time.timeScale = scaleBefore;
        stopping = null;
    }
}
