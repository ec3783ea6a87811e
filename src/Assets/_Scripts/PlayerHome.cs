using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dieses Script speichert den aktuellen PlayerHome
/// </summary>
public sealed class PlayerHome : MonoBehaviour
{
    [SerializeField]
    private Player[] players;
    private HashSet<Entity> detected = new();
    public EssenceObject[] essences;

    public bool ContainsEntity(Entity entity)
    {
        // Membership is per entity, not per collider.
        return detected.Contains(entity);
    }

    private void Awake()
    {
        // Sets the current home for the player
        foreach (Player player in players)
        {
            // If several homes list the same player, the last Awake wins.
            player.home = this;
        }
    }


    /// <summary>
    /// Speichert die detected Klasse
    /// </summary>
    /// <param name="col">Collider der Klasse</param>
    private void OnTriggerEnter(Collider col)
    {
        // Trigger colliders are ignored, as in PlayerDetector.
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
    /// Entfernt die detected Klasse
    /// </summary>
    /// <param name="col">Collider der Klasse</param>
    private void OnTriggerExit(Collider col)
    {
        if (col.isTrigger)
            return;
        var entity = col.GetComponentInParent<Entity>();
        if (entity == null)
            return;
        if (!entity.detectable)
            return;
        // The first collider of an entity to exit removes it, even if another of its colliders is
        // still inside.
        detected.Remove(entity);
    }
}
