/*
 * Turns damage and targeting calls into UltEvents set in the inspector, so behaviour can be wired
 * without code.
 */
using System;
using UltEvents;
using UnityEngine;

public sealed class EventEntity : Entity
{
    [SerializeField]
    private bool _detectable;
    [SerializeField]
    private bool _attackable = true;
    public sealed override bool detectable => _detectable;
    public bool attackable { get => _attackable; set => _attackable = value;}
    public AttackedEvent attackedEvent;
    [SerializeField]
    private TargetEvent targetEvent;
    [SerializeField]
    private TargetEvent untargetEvent;
    [Serializable]
    public sealed class AttackedEvent : UltEvent<Entity, Attacker.Data>{}
    [Serializable]
    public sealed class TargetEvent : UltEvent<Player>{}

    public sealed override void Damage(Entity attacker, Attacker.Data data)
    {
        // When attackable is false, damage is ignored and attackedEvent is not raised.
        if (!attackable)
            return;
        attackedEvent.Invoke(attacker, data);
    }

    public sealed override void OnTarget(Player player)
    {
        targetEvent.Invoke(player);
    }

    public sealed override void OnUntarget(Player player)
    {
        untargetEvent.Invoke(player);
    }
}
