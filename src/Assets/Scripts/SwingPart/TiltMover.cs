/*
 * Pushes the body toward the side its up direction leans, and pushes harder the further it leans
 * from its starting orientation.
 */
using UnityEngine;

[RequireComponent(typeof(DynamicBody))]
public sealed class TiltMover : MonoBehaviour {
    [SerializeField] Transform rotatingTransform = null;
    [SerializeField] Vector3 upTransform = Vector3.up;
    [SerializeField] float speed = 1f;

    Vector3 initialUpTransform;
    DynamicBody body;

    void Awake() {
        body = GetComponent<DynamicBody>();

        if (!rotatingTransform) {
            rotatingTransform = transform;
        }

        initialUpTransform = rotatingTransform.rotation * upTransform;
    }

    void FixedUpdate() {
        Vector3 currentUpTransform = rotatingTransform.rotation * upTransform;
        Vector3 rotationAxis = Vector3.Cross(initialUpTransform, currentUpTransform);
        // The angle is scaled so that 90 degrees gives 1: a 45 degree tilt with speed 2 yields a
        // force of 1.
        float rotationAmount = Vector3.Angle(initialUpTransform, currentUpTransform) / 90f;

        // Crossing the axis with the initial up gives the tilt direction, perpendicular to the
        // initial up. With no tilt the axis is zero, so the force is zero.
        Vector3 force = Vector3.Cross(rotationAxis, initialUpTransform).normalized;

        body.AddFrictionalForce(force * speed * rotationAmount);
    }
}
