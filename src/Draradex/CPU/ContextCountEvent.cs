/*
 * Tracks how many activations a savegame context has and raises events when that count enters or
 * leaves the range minimumCount to maximumCount. SetInitialState registers each instance per
 * context in a static dictionary, and the savegame later pushes new counts through SetLocalCount;
 * OnDestroy unregisters it. changeEvent reports count changes, but only counts inside the range
 * are stored.
 */
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class ContextCountEvent : MonoBehaviour
{
    [System.Serializable]
    private class CountEvent : UltEvent<uint> { }

    public uint context;
    [SerializeField, Range(0, 32)] private byte minimumCount;
    /// <summary>
    /// The default of 255 is at or above any byte count, so the maximum limits nothing unless it is
    /// lowered.
    /// </summary>
    [SerializeField, Range(0, 32)] private byte maximumCount = 255;
    [SerializeField] private CountEvent loadEvent;
    [SerializeField] private CountEvent startEvent;
    [SerializeField] private CountEvent endEvent;
    [SerializeField] private CountEvent changeEvent;
    /// <summary>
    /// Starts at 256, above any byte count, so the first CountChanged always fires changeEvent.
    /// </summary>
    private uint count = 256;
    public static Dictionary<uint, List<ContextCountEvent>> contextCountEvents { get; private set; } = new Dictionary<uint, List<ContextCountEvent>>();
    private bool active = false;

    void CountChanged(uint newCount)
    {
        if (count == newCount)
        {
            return;
        }
        count = newCount;
        changeEvent.Invoke(count);
    }

    void OnDestroy()
    {
        if (contextCountEvents.ContainsKey(context))
        {
            contextCountEvents[context].Remove(this);
        }
    }

    /// <summary>
    /// Don't call this methode manually. It gets called by Savegame. Call instead Savegame.UpdateCounter(...).
    /// </summary>
    public void SetInitialState()
    {
        //Add to dictionary
        if (contextCountEvents.ContainsKey(context))
        {
            contextCountEvents[context].Add(this);
        }
        else
        {
            contextCountEvents[context] = new List<ContextCountEvent>() { this };
        }

        //Check if context is active
        byte newCount = Savegame.self.activated.Count(context);
        // loadEvent and startEvent fire together only when the initial count is in range.
        active = (minimumCount <= newCount && newCount <= maximumCount);
        CountChanged(newCount);
        if (active)
        {
            loadEvent.Invoke(newCount);
            startEvent.Invoke(newCount);
        }
    }

    /// <summary>
    /// Don't call this methode manually. It gets called by Savegame. Call instead Savegame.UpdateCounter(...).
    /// </summary>
    /// <param name="newCount"></param>
    public void SetLocalCount(uint newCount)
    {
        bool contextActive = (minimumCount <= newCount && newCount <= maximumCount);
        // Out-of-range counts are not stored, so endEvent reports the last in-range count; with a
        // range of 2 to 4, going from 3 to 5 fires endEvent(3).
        if (contextActive)
        {
            CountChanged(newCount);
        }

        //The state did not change
        if (active == contextActive)
        {
            return;
        }

        active = contextActive;

        if (active)
        {
            startEvent.Invoke(count);
        }
        else
        {
            endEvent.Invoke(count);
        }
    }
}
