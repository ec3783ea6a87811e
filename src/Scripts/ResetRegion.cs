/*
 * Respawns the player when an object whose parent chain holds the player's Player enters this
 * trigger.
 */
using UnityEngine;

public sealed class ResetRegion : MonoBehaviour
{
    private void OnTriggerEnter(Collider col)
    {
        if (!PlayerInfo.IsPlayer(col.GetComponentInParent<Player>())) return;
        
        PlayerInfo.Respawn();
    }
}
