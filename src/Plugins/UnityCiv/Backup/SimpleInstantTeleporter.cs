/*
 * Sends a Player that enters this trigger to the goal teleporter's transform through
 * Utilities.Teleport. When goal.parent is set, the player is reparented under it first.
 */
using UnityEngine;

public sealed class SimpleInstantTeleporter : MonoBehaviour {
    [SerializeField] SimpleInstantTeleporter goal;

    [SerializeField] Transform parent;
    [SerializeField] bool spawnInTrigger;

    Player disabledPlayer { get; set; }

    void OnTriggerEnter(Collider col) {
        Player player = col.GetComponentInParent<Entity>() as Player;
        if(player != null) {
            // A player this teleporter received is ignored until it has left the trigger once, and
            // OnTriggerExit clears that mark.
            if(disabledPlayer == player) {
                return;
            }

            Teleport(player);
        }
    }

    void OnTriggerExit(Collider col) {
        Player player = col.GetComponentInParent<Entity>() as Player;
        if (player != null && disabledPlayer == player) {
            disabledPlayer = null;
        }
    }

    void SetPosition(Player player) {
        // Without spawnInTrigger the arrival is not marked, so a player landing inside the goal's
        // trigger would be sent on by it.
        if (goal.spawnInTrigger)
            goal.disabledPlayer = player;

        // update player parent
        if (goal.parent)
            player.transform.SetParent(goal.parent, false);
        
        Utilities.Teleport(player.transform, goal.transform);
    }

    public void Teleport(Player player) {
        // With no goal assigned, Teleport does nothing.
        if(!goal) {
            return;
        }

        SetPosition(player);
    }
}
