/*
 * Callbacks for a player entering or leaving a stand; SimpleStandAction forwards them, with the
 * player, to UltEvents set in the inspector.
 */
using System;
using UltEvents;
using UnityEngine;

public interface StandAction
{
    public void OnStandEnter(BaseMovingPlayer who);
    public void OnStandExit(BaseMovingPlayer who);
}

public sealed class SimpleStandAction : MonoBehaviour, StandAction
{
    [SerializeField]
    private PlayerEvent enterEvent;
    [SerializeField]
    private PlayerEvent exitEvent;

    public void OnStandEnter(BaseMovingPlayer who)
    {
        enterEvent.Invoke(who);
    }

    public void OnStandExit(BaseMovingPlayer who)
    {
        exitEvent.Invoke(who);
    }

    /// <summary>
    /// Non-generic subclass so Unity can serialize the event.
    /// </summary>
    [Serializable]
    public sealed class PlayerEvent : UltEvent<BaseMovingPlayer> { }
}
