/*
 * Fires onStomp only when the damage data marks a stomp; any other damage does nothing here.
 */
using UnityEngine;
using UltEvents;

public sealed class StompEvent : Entity {
    [SerializeField] UltEvent onStomp = null;

    public sealed override void Damage(Entity attacker, Attacker.Data data) {
        if (data.isStomper) {
            onStomp.Invoke();
        }
    }
}
