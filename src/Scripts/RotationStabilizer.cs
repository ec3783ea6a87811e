/*
 * Each physics step, applies torque that turns the body's local stable axis toward goalAxis. The
 * torque acts only about the world x and z axes.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(DynamicBody))]
public sealed class RotationStabilizer : MonoBehaviour
{
    [SerializeField] private Vector3 localStableAxis = Vector3.up;

    public Vector3 goalAxis = Vector3.zero;

    [SerializeField] private float strength = 1;

    private new Rigidbody rigidbody;
    private DynamicBody body;

    private Transform _myTransform;

    private void Awake()
    {
        _myTransform = transform;
        rigidbody = GetComponent<Rigidbody>();
        body = GetComponent<DynamicBody>();

        // A zero goal means keep the stable axis pointing as it does at Awake.
        if (goalAxis == Vector3.zero)
            goalAxis = _myTransform.rotation * localStableAxis;
    }

    private void FixedUpdate()
    {
        if (rigidbody.isKinematic) return;

        var stableAxis = _myTransform.rotation * localStableAxis;

        var rotationAxis = Vector3.Cross(stableAxis, goalAxis).normalized;
        // The correction grows with the angle: 90 degrees gives 0.25 times strength. When the axes
        // are parallel or opposite, the cross product is zero and so is the torque.
        var angleCorrection = Vector3.Angle(goalAxis, stableAxis) / 360;
        var torque = rotationAxis * angleCorrection * strength;
        body.AddFrictionalTorque(new Vector3(torque.x, 0, torque.z));
    }
}
