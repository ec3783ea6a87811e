/*
 * Pushes its DynamicBody toward the side each standing player is on. The push uses the player's
 * offset from this object, flattened onto the plane perpendicular to that player's up. The
 * StandAction callbacks add players to the list and remove them.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DynamicBody))]
public sealed class SideMover : MonoBehaviour, StandAction {
    [SerializeField] Vector3 upTransform = Vector3.up;
    [SerializeField] float speed = 1;
    [SerializeField] float maxDistance = 1;
    [SerializeField] List<BaseMovingPlayer> standingPlayers;

    Vector3 initialUpTransform;
    DynamicBody body;

    public void OnStandEnter(BaseMovingPlayer player) => standingPlayers.Add(player);
    public void OnStandExit(BaseMovingPlayer player) => standingPlayers.Remove(player);

    void Awake() => body = GetComponent<DynamicBody>();

    void FixedUpdate() {
        foreach (BaseMovingPlayer player in standingPlayers) {
            Vector3 center = Vector3.ProjectOnPlane(player.center.position - transform.position, player.up);
            // Force grows linearly with the flattened distance and is capped at maxDistance. With
            // maxDistance 2 and an offset of 1, the force is half of speed.
            float ratio = center.magnitude / maxDistance;
            if (ratio > 1) ratio = 1;
            Vector3 dir = center.normalized;
            
            body.AddFrictionalForce(dir * speed * ratio);
        }
    }
}
