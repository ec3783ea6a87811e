/*
 * Stores a local position and rotation and writes them to this or another transform on Apply.
 * Ticking useCurrentTransform captures the object's current local pose once, either in the editor
 * when gizmos draw or at Awake, and clears the flag.
 */
using UnityEngine;

public sealed class TransformSetter : MonoBehaviour
{
    [SerializeField]
    private Vector3 position;

    [SerializeField]
    private Quaternion rotation;

    [SerializeField]
    private bool useCurrentTransform = false;

    public void UseCurrentTransform()
    {
        position = transform.localPosition;
        rotation = transform.localRotation;
        useCurrentTransform = false;
    }

    void OnDrawGizmos()
    {
        if(useCurrentTransform)
        {
            UseCurrentTransform();
        }
    }

    void Awake()
    {
        if(useCurrentTransform)
        {
            UseCurrentTransform();
        }
    }

    public void Apply()
    {
        Apply(transform);
    }

    /// <summary>
    /// The parameter hides the component's own transform, so this overload writes only to the
    /// transform passed in.
    /// </summary>
    public void Apply(Transform transform)
    {
        transform.localPosition = position;
        transform.localRotation = rotation;
    }
}
