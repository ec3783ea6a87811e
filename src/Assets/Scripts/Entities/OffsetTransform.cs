using UnityEngine;

/// <summary>
/// A point held by a transform: the offset in the transform's local space, or a fixed world position when there is no transform.
/// </summary>
[System.Serializable]
public struct OffsetTransform
{
    public Transform transform;
    public Vector3 offset;

    public OffsetTransform(Transform transform, Vector3 offset = default)
    {
        this.transform = transform;
        this.offset = offset;
    }

    public OffsetTransform(Vector3 position)
    {
        transform = null;
        offset = position;
    }

    /// <summary>Holds the world position point relative to transform, so that it moves with it.</summary>
    public OffsetTransform(Vector3 point, Transform transform)
    {
        this.transform = transform;
        offset = transform ? transform.InverseTransformPoint(point) : point;
    }

    public Vector3 position => transform ? transform.TransformPoint(offset) : offset;
}
