using UnityEngine;

/// <summary>
/// Used to move a Rigidbody by setting the position of it's transform component.
/// This is useful for objects that need to bounce off walls.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public sealed class RigidbodyUpdatePosition : MonoBehaviour
{
    private Vector3 recentPosition;
    private Quaternion recentRotation;
    private Rigidbody thisRigidbody;

    private Transform _myTransform;

    void Awake()
    {
        _myTransform = transform;
        // Seeded in Awake so the first step reports zero velocity unless the transform was moved
        // before it.
        recentPosition = _myTransform.position;
        recentRotation = _myTransform.rotation;

        thisRigidbody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// The transform is moved elsewhere. Velocity is derived from each step's displacement so
    /// collisions see the motion, e.g. 0.1 units in a 0.02 s step gives 5 units/s.
    /// </summary>
    void FixedUpdate()
    {
        Vector3 currentPosition = _myTransform.position;
        Quaternion currentRotation = _myTransform.rotation;

        thisRigidbody.velocity = (currentPosition - recentPosition) / Time.fixedDeltaTime;
        thisRigidbody.MovePosition(currentPosition);
        thisRigidbody.MoveRotation(currentRotation);

        recentPosition = currentPosition;
        recentRotation = currentRotation;
    }
}
