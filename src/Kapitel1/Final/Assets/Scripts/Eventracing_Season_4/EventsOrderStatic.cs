/*
 * Each call invokes the next event in array order; the static counter is shared by every instance.
 */
using UltEvents;
using UnityEngine;

public sealed class EventsOrderStatic : MonoBehaviour
{
    public UltEvent[] xEvent;

    static int howManyDone;

    public void DoEventX()
    {
        if (howManyDone >= xEvent.Length)
            return;
        xEvent[howManyDone].Invoke();
        howManyDone++;
    }
}
