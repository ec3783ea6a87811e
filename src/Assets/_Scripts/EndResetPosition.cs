using UnityEngine;

/// <summary>
/// Vor dieser Region wird man zurückgesetzt.
/// </summary>
public sealed class EndResetPosition : MonoBehaviour
{
    [SerializeField]
    public Transform resetPosition;

    /// <summary>
    /// Wird aufgerufen, wenn ein anderes Objekt den Trigger-Bereich verlässt. Setzt das Player-Objekt an die Position des resetPosition-Transforms zurück, wenn es den Trigger-Bereich verlassen hat.
    /// </summary>
    /// <param name="other">Das Objekt, das den Trigger-Bereich verlässt.</param>
    private void OnTriggerExit(Collider other)
    {
        // Only a Player leaving the trigger is moved.
        if (other.GetComponentInParent<Entity>() is not Player player)
            return;
        // The position is set directly to the reset point.
        player.transform.position = resetPosition.position;
    }
}
