/*
 * Invokes one event chosen by eventIndex. The default of -1, or any index outside the array,
 * invokes nothing.
 */
using UltEvents;
using UnityEngine;

public sealed class IndexEvent : MonoBehaviour
{
    [SerializeField] private UltEvent[] events;
    
    public int eventIndex { get; set; } = -1;

    public void InvokeEvent()
    {
        if (eventIndex < 0 || eventIndex >= events.Length)
            return;

        events[eventIndex].Invoke();
    }
}
