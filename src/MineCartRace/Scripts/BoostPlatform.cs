/*
 * Turns a trigger into a boost zone for wheel rollers. A collider whose parents hold a
 * DynamicWheelRoller gets ActivateBoost on entry and DeactivateBoost on exit, and the matching
 * event fires after each call. Other colliders are ignored on both sides.
 */
using UltEvents;
using UnityEngine;

public sealed class BoostPlatform : MonoBehaviour
{
    [SerializeField] private UltEvent onActivateBoost;
    [SerializeField] private UltEvent onDeactivateBoost;

    private void OnTriggerEnter(Collider other)
    {
        DynamicWheelRoller wheelRoller = other.gameObject.GetComponentInParent<DynamicWheelRoller>();
        if (!wheelRoller)
            return;

        wheelRoller.ActivateBoost();
        onActivateBoost.Invoke();
    }
    
    private void OnTriggerExit(Collider other)
    {
        DynamicWheelRoller wheelRoller = other.gameObject.GetComponentInParent<DynamicWheelRoller>();
        if (!wheelRoller)
            return;

        wheelRoller.DeactivateBoost();
        onDeactivateBoost.Invoke();
    }
}
