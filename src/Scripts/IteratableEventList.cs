/*
 * Each Invoke fires the next event in the list; once all have fired, further calls do nothing.
 */
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class IteratableEventList : MonoBehaviour {
    public List<UltEvent> events = new List<UltEvent>();
    private int id;

    public void Invoke() {
        if (id >= events.Count) return;
        events[id].Invoke();
        id++;
    }
}
