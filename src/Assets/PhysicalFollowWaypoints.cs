using UnityEngine;

public sealed class PhysicalFollowWaypoints : MonoBehaviour
{
    [SerializeField] private Transform[] waypoints = default;
    [SerializeField] private float speed = default;

    private int waypointIndex;

    private Rigidbody thisRigidbody;

    private void Awake()
    {
        thisRigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        thisRigidbody.MovePosition(thisRigidbody.position + (waypoints[waypointIndex].position - thisRigidbody.position).normalized * speed * Time.fixedDeltaTime);
    }
}
