/*
 * Fires a sequence of UltEvents one at a time. Each step advances on an L key press or, at step
 * amount, by itself after a delay.
 */
using UnityEngine;
using UltEvents;

public sealed class QuickTime : MonoBehaviour
{
    [SerializeField] private UltEvent[] doneCountEvents;

    [SerializeField] private int amount;

    /// <summary>
    /// Allows one key press per two-second window of timer. A press clears it, and it is set again
    /// when timer passes 2; timer is not reset by a press.
    /// </summary>
    private bool noHitDoneRecently = true;

    private float timer = 0;
    private int count = 0;

    private void Update()
    {
        if (timer > 2)
        {
            timer = 0;
            noHitDoneRecently = true;
        }

        // count < Length keeps the index in range. When count equals amount, that event fires
        // without a key once timer passes 1 second: with amount 2, event 2 fires automatically.
        if (count < doneCountEvents.Length && ((Input.GetKeyDown(KeyCode.L) && noHitDoneRecently) || (timer > 1 && count == amount)))
        {
            noHitDoneRecently = false;
            doneCountEvents[count].Invoke();
            count++;
        }
        timer += Time.deltaTime;
    }

    /// <summary>
    /// Leaves noHitDoneRecently as it is, so the next press may still wait for timer to pass 2.
    /// </summary>
    public void RestartQuickTime()
    {
        count = 0;
        timer = 0;
    }
}
