/*
 * Ties scene objects to a saved activation index. SetInitialState registers the instance in a
 * static per-index list and fires its active or inactive events to match the savegame. Activate
 * writes the index to the savegame and may schedule a save. Deactivate clears the index and runs
 * DeactivateLocal on every instance registered for it, and OnDestroy removes the instance from the
 * list.
 */
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class ContextEvent : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; entries are only added through SetInitialState.
    /// </summary>
    public static Dictionary<ActivationIndex, List<ContextEvent>> contextEvents { get; private set; } = new();
    public ActivationIndex index;
    [SerializeField]
    private UltEvent activeEvent, activationEvent, activatedEvent;
    [SerializeField]
    private UltEvent inactiveEvent, deactivationEvent, deactivatedEvent;

    private void OnDestroy()
    {
        if (contextEvents.ContainsKey(index))
            contextEvents[index].Remove(this);
    }

    public void SetInitialState()
    {
        if (contextEvents.ContainsKey(index))
            contextEvents[index].Add(this);
        else
            contextEvents[index] = new List<ContextEvent> { this };
        if (Savegame.self.activated.Contains(index))
        {
            activeEvent.Invoke();
            activatedEvent.Invoke();
        }
        else
        {
            inactiveEvent.Invoke();
            deactivatedEvent.Invoke();
        }
    }

    public void Activate()
    {
        Activate(true);
    }

    public void Activate(bool save)
    {
        if (Savegame.self.activated.Contains(index))
            return;
        Savegame.Activate(index);
        if (save)
        {
            PlayerInfo.ScheduleSave();
        }
    }

    public void ActivateLocal()
    {
        activeEvent.Invoke();
        activationEvent.Invoke();
    }

    public void DeactivateLocal()
    {
        inactiveEvent.Invoke();
        deactivationEvent.Invoke();
    }

    public void Deactivate()
    {
        if (!Savegame.self.activated.Contains(index))
            return;
        // Toggle removes the index here because the check above ensures it is present.
        Savegame.self.activated.Toggle(index);
        foreach (var e in contextEvents[index])
        {
            e.DeactivateLocal();
        }
        PlayerInfo.ScheduleSave();
    }
}
