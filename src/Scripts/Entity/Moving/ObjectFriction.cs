/*
 * Holds separate position and rotation friction strengths and turns them into per-step factors
 * through Utilities.HalfTimeFactor. The overloads taking a strength multiply the matching
 * component first, so strength one leaves the friction unchanged and strength zero passes 0.
 */
using UnityEngine;

/// <summary>
/// Strengths with which positional and rotational velocities are pulled to their goals (see Utilities.HalfTimeFactor).
/// </summary>
[System.Serializable]
public struct ObjectFriction {
    public float position;
    public float rotation;

    public static readonly ObjectFriction zero = new ObjectFriction(0f, 0f);
    public static readonly ObjectFriction one = new ObjectFriction(1f, 1f);

    public ObjectFriction(float position, float rotation) {
        this.position = position;
        this.rotation = rotation;
    }

    /// <summary>Adds other, weighted by ratio.</summary>
    public ObjectFriction Combine(ObjectFriction other, float ratio) {
        // From (1, 1), Combine((2, 4), 0.5) gives (2, 3); ratio scales only other.
        return new ObjectFriction(position + other.position * ratio, rotation + other.rotation * ratio);
    }

    /// <summary>
    /// Uses only a and b, never this instance; Mathf.Lerp clamps ratio, so 0.25 between (0, 0) and
    /// (4, 8) gives (1, 2).
    /// </summary>
    public ObjectFriction Lerp(ObjectFriction a, ObjectFriction b, float ratio) {
        return new ObjectFriction(Mathf.Lerp(a.position, b.position, ratio), Mathf.Lerp(a.rotation, b.rotation, ratio));
    }

    public float PositionFactor(float deltaTime) {
        return Utilities.HalfTimeFactor(position, deltaTime);
    }

    public float PositionFactor(ObjectFriction strength, float deltaTime) {
        return Utilities.HalfTimeFactor(position * strength.position, deltaTime);
    }

    public float RotationFactor(float deltaTime) {
        return Utilities.HalfTimeFactor(rotation, deltaTime);
    }

    public float RotationFactor(ObjectFriction strength, float deltaTime) {
        return Utilities.HalfTimeFactor(rotation * strength.rotation, deltaTime);
    }
}
