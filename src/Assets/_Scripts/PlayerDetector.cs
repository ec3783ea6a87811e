using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Verwaltet den Collider, welcher die Player innerhalb ihrer Reichweite detected
/// </summary>
public sealed class PlayerDetector : MonoBehaviour
{
    /// <summary>
    /// A set, so repeated enters of one entity are stored once.
    /// </summary>
    private HashSet<Entity> detected = new();
    // Array of players
    [SerializeField]
    private Player[] players;
    [SerializeField]
    private bool onlyEnemies = true;
    // Collider should the player get undetected without the detector maschine noticing
    [SerializeField]
    private PlayerUndetector undetector;

    private void Awake()
    {
        // With an undetector, this object's own exits are ignored, and entities leave the set only
        // through the undetector's trigger.
        if (undetector)
            undetector.detector = this;
    }

    /// <summary>
    /// Algorithmus zum Aufspüren des nächsten Ziels
    /// </summary>
    /// <param name="player">Wer gerade sucht, damit man sich nicht Selbst sucht</param>
    /// <returns>Returns the nearest entity in range to target</returns>
    public Entity FindNextEnemy(Player player)
    {
        Entity target = null;
        float curDistance = 0;
        // delete every destroyed entity
        detected.RemoveWhere(entity => entity == null);
        foreach (Entity entity in detected)
        {
            // if player itself don't aim itself
            if (!entity.isActiveAndEnabled || entity == player)
                continue;
            // if player has home and home don't contain entity continue
            if(player.home && !player.home.ContainsEntity(entity))
                continue;
            // if only aiming enemies and they are the same team continue searching
            if (onlyEnemies && entity.IsFriend(player))
                continue;
            float distance = Vector3.Distance(entity.center.position, player.center.position);
            // if aiming nobody at the moment or distance is lower than last aim someone
            if (target == null || distance < curDistance)
            {
                target = entity;
                curDistance = distance;
            }
        }
        return target;
    }

    /// <summary>
    /// Fügt den Entity-Gegenstand, welcher ein Kollisionspartner ist, in das Array an erkannten Gegenständen hinzu probiert addToDetected
    /// </summary>
    /// <param name="col">Der Kollisionspartner</param>
    private void OnTriggerEnter(Collider col)
    {
        // Trigger colliders are ignored; only solid colliders are counted.
        if (col.isTrigger)
            return;
        var entity = col.GetComponentInParent<Entity>();
        if (entity == null)
            return;
        if (!entity.detectable)
            return;
        detected.Add(entity);
    }

    /// <summary>
    /// Entfernt den Entity-Gegenstand, welcher ein Kollisionspartner ist, von dem Array der erkannten Gegenstände probiert addToDetected
    /// </summary>
    /// <param name="col">Der Kollisionspartner</param>
    public void UndetectPlayer(Collider col)
    {
        if (col.isTrigger)
            return;
        var entity = col.GetComponentInParent<Entity>();
        if (entity == null)
            return;
        if (!entity.detectable)
            return;
        detected.Remove(entity);
    }

    private void OnTriggerExit(Collider col)
    {
        // Exits count here only when no undetector is assigned.
        if (!undetector)
            UndetectPlayer(col);
    }

    /// <summary>
    /// Sucht für alle Spieler stätig, demnach dieses Script aktiv ist, den nächstgelegenen Gegenstand in der Umgebung.
    /// </summary>
    private void Update()
    {
        // Targets are recomputed every frame and become null when nothing qualifies.
        foreach (Player player in players)
        {
            if(player != null)
                player.target = FindNextEnemy(player);
        }
    }
}
