using System.Collections.Generic;
using UltEvents;
using UnityEngine;

/// <summary>
/// Keeps the enabled instances in a static list. Invoke fires each one's onFinishRun once, removes
/// the component and empties the list.
/// </summary>
public sealed class RunEvent : MonoBehaviour
{
    [SerializeField] private UltEvent onFinishRun;

    private static List<RunEvent> events = new List<RunEvent>();

    private void OnEnable() => events.Add(this);
    private void OnDisable() => events.Remove(this);

    public static void Invoke()
    {
        foreach (var e in events) e.OnRun();
        events.Clear();
    }

    private void OnRun()
    {
        // Destroy takes effect at the end of the frame, so OnDisable doesn't remove entries while
        // Invoke iterates.
        Destroy(this);
        onFinishRun.Invoke();
    }
}
