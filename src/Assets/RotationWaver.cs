/*
 * Turns the object about a fixed axis by up to angle degrees away from its starting local
 * rotation, as the wave factor goes from 0 to 1.
 */
using UnityEngine;

public sealed class RotationWaver : Waver
{
    private Quaternion startRotation;
    [SerializeField] private Vector3 axis;
    [SerializeField] private float angle;

    private Transform _myTransform;

    /// <summary>
    /// Get the transform and save the initial rotation
    /// </summary>
    private void Awake()
    {
        _myTransform = transform;
        startRotation = transform.localRotation;
    }

    protected sealed override void SetFactor(float factor)
    {
        _myTransform.localRotation = startRotation * Quaternion.AngleAxis(angle * factor, axis);
    }
}
