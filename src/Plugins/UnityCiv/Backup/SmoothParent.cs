/*
 * Each physics step moves this object part of the way toward data.target's position and rotation,
 * so it trails the target.
 */
using UnityEngine;

public sealed class SmoothParent : MaybePhysical {
    public Data data;

    [System.Serializable]
    public struct Data {
        public Transform target;
        public ObjectFriction strength;
    }

    /// <summary>
    /// Per-step factors come from data.strength for the fixed timestep. Lerp clamps them, so 1
    /// snaps to the target and 0 stays put.
    /// </summary>
    float translationFactor => data.strength.PositionFactor(Time.fixedDeltaTime);
    float rotationFactor => data.strength.RotationFactor(Time.fixedDeltaTime);

    void FixedUpdate() {
        if (!data.target) return;

        SetPosition(Vector3.Lerp(_myTransform.position, data.target.transform.position, translationFactor));
        SetRotation(Quaternion.Slerp(_myTransform.rotation, data.target.transform.rotation, rotationFactor));
    }
}
