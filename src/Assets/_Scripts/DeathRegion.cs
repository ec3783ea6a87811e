using UnityEngine;
using UltEvents;

/// <summary>
/// Bei diesem Trigger stirbt der Player.
/// </summary>
public sealed class DeathRegion : MonoBehaviour
{
    public UltEvent onDeath;

    /// <summary>
    /// Wird aufgerufen, wenn ein anderes Collider-Objekt in den Trigger-Bereich eintritt.
    /// Löst das onDeath-Ereignis aus, wenn der andere Collider zum Player-Objekt gehört,
    /// und ruft die Kill-Methode des Player-Objekts auf.
    /// </summary>
    /// <param name="col">Das andere Collider-Objekt.</param>
    private void OnTriggerEnter(Collider col)
    {
        // Only a Player found on the collider or one of its parents counts. Kill runs before
        // onDeath fires.
        if (col.GetComponentInParent<Entity>() is Player player)
        {
            player.Kill();
            onDeath.Invoke();
        }
    }
}
