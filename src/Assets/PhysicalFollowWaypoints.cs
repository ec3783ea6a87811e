/*
 * Moves a rigidbody at constant speed through the waypoints in an endless loop, one step per
 * physics update. It switches to the next waypoint once the current one is within one step's
 * travel.
 */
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
        if ((waypoints[waypointIndex].position - thisRigidbody.position).magnitude <= speed * Time.fixedDeltaTime)
        {
            // Wraps back to the first waypoint after the last one.
            waypointIndex = (waypointIndex + 1) % waypoints.Length;
        }
        thisRigidbody.MovePosition(thisRigidbody.position + (waypoints[waypointIndex].position - thisRigidbody.position).normalized * speed * Time.fixedDeltaTime);
    }
}
