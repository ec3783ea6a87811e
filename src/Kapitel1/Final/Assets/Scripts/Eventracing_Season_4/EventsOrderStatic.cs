using UltEvents;
using UnityEngine;

public sealed class EventsOrderStatic : MonoBehaviour
{
    public UltEvent[] xEvent;

    static int howManyDone;

    public void DoEventX()
    {
        xEvent[howManyDone].Invoke();
        howManyDone++;
    }
}
