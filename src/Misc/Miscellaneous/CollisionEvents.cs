/*
 * Forwards collision enter and exit to UltEvents when the enabled flag is set. It also fires
 * trigger events for the player, counting overlapping colliders so only the first entering and
 * last leaving collider fire. The enabled property reads the serialized _enabled field rather than
 * the component's own enabled state, and the trigger path does not check it.
 */
using UltEvents;
using UnityEngine;

public sealed class CollisionEvents : MonoBehaviour {
    [SerializeField]
    private UltEvent enter, leave, enterTrigger, leaveTrigger;
    [SerializeField]
    private string tag;
    [SerializeField]
    private bool _enabled;
    private uint enterCount; // For triggers to count how many colliders are still overlapping

    public bool enabled { get => _enabled;
        set => _enabled = value; }

    private void OnCollisionEnter(Collision col) {
        if(enabled)
            enter.Invoke();
    }

    private void OnCollisionExit(Collision col) {
        if(enabled)
            leave.Invoke();
    }

    private void EventTrigger(Collider col, bool entering) {
        // The as-cast yields null for any Entity that is not a Player, and IsPlayer narrows it
        // further.
        var player = col.GetComponentInParent<Entity>() as Player;
        if(!player || !PlayerInfo.IsPlayer(player))
            return;

        if(entering) {
            // A player with two colliders gives counts 0→1, which fires enter, then 1→2, silent;
            // leaving gives 2→1, silent, then 1→0, which fires leave.
            if(enterCount++ == 0)
                enterTrigger.Invoke();
        } else {
            if(--enterCount == 0)
                leaveTrigger.Invoke();
        }
    }

    private void OnTriggerEnter(Collider col) {
        EventTrigger(col, true);
    }

    private void OnTriggerExit(Collider col) {
        EventTrigger(col, false);
    }
}
