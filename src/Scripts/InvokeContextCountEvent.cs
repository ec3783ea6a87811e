/*
 * Invokes the event whose index equals the activated count for context; counts at or beyond the
 * array length do nothing.
 */
using System.Linq;
using UltEvents;
using UnityEngine;

public sealed class InvokeContextCountEvent : MonoBehaviour {
    [SerializeField] private uint context;
    [SerializeField] private UltEvent[] onCount;

    public void Invoke() {
        byte count = Savegame.self.activated.Count(context);
        if (count >= onCount.Length) return;
        onCount[count].Invoke();
    }
}
