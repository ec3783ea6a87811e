/*
 * Essence change that raises startEvent when applied and stopEvent when unapplied, after the base
 * material and ground changes.
 */
using UnityEngine;
using UltEvents;

public sealed class EventEssenceChange : EssenceChange
{
    [SerializeField] private UltEvent startEvent;
    [SerializeField] private UltEvent stopEvent;

    protected sealed override void OnApplyEssenceChange(Components components)
    {
        startEvent.Invoke();
    }

    protected sealed override void OnUnapplyEssenceChange(Components components)
    {
        stopEvent.Invoke();
    }
}
