/*
 * Runs a countdown of time seconds while enabled and shows the remaining time each frame.
 * startEvent is invoked on enable and endEvent when time runs out; disabling stops the countdown
 * without endEvent.
 */
using System.Collections;
using TMPro;
using UltEvents;
using UnityEngine;

public sealed class RaceCountdown : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI timerUI;
    [SerializeField] private UltEvent startEvent;
    [SerializeField] private UltEvent endEvent;

    [SerializeField] private float time = 60;

    /// <summary>
    /// Cleared when the countdown finishes, so OnDisable only stops a running one.
    /// </summary>
    private Coroutine countingDown;

    private void OnEnable()
    {
        startEvent.Invoke();
        countingDown = StartCoroutine(CountingDown());
    }

    private void OnDisable()
    {
        if (countingDown == null) return;

        StopCoroutine(countingDown);
        countingDown = null;
    }

    private IEnumerator CountingDown()
    {
        var startTime = Time.time;
        while (Time.time < startTime + time)
        {
            var remaining = startTime + time - Time.time;
            // s is whole seconds modulo 60 and ms is hundredths: 12.345 left gives s 12 and ms 34,
            // shown as "12:34".
            int s = (int) remaining % 60; int ms = (int) (remaining * 100f) % 100;
            timerUI.text = string.Format("{0:00}:{1:00}", s, ms);
            yield return null;
        }
        endEvent.Invoke();
        countingDown = null;
    }
}
