/*
 * Respawns the player when a collider belonging to a Player entity touches this object.
 */
using UnityEngine;
using Entities;

public sealed class DeathStone : MonoBehaviour
{
    void OnCollisionEnter(Collision other)
    {
        if (!(other.collider.GetComponentInParent<Entity>() is Player)) return;
        PlayerInfo.Respawn();
    }
}
