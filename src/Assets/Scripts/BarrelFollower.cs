/*
 * Moves the object at a constant speed through a chain of transforms, using the MaybePhysical
 * SetPosition and SetRotation calls. The chain is the waypoint root followed by its children in
 * order. Rotation eases toward each waypoint and snaps on arrival, and the speed can change per
 * waypoint.
 */
using UnityEngine;

public sealed class BarrelFollower : MaybePhysical
{
	public GameObject waypoint;
	[SerializeField] private int[] speedchangefac;
	[SerializeField] private float speed;
	private int waypointIndex = 0;
	private Transform currentWaypoint;
	private Transform nextWaypoint;
	public Transform[] waypoints { get; private set; }

	private void Awake()
	{
		base.Awake();
		Updatearray();
	}

	/// <summary>
	/// Other scripts call this after changing waypoint or its children. It rebuilds the array but
	/// keeps waypointIndex, so progress along the route carries over.
	/// </summary>
	public void Updatearray()
	{
		if(!waypoint)
		{
			return;
		}

		int count = waypoint.transform.childCount;
		// Index 0 is the root itself, so three children give four waypoints.
		waypoints = new Transform[count + 1];
		waypoints[0] = waypoint.transform;

		for(int i = 0; i < count; i++)
		{
			waypoints[i + 1] = waypoint.transform.GetChild(i).transform;
		}
	}

	private void FixedUpdate()
	{
		if(waypointIndex >= waypoints.Length)
		{
			return;
		}
		Vector3 diff = waypoints[waypointIndex].position - _myTransform.position;
		// This is the share of the remaining distance covered in one step. For example, speed 2,
		// step 0.02 and distance 1 give 0.04, so rotation slerps 4% toward the waypoint's
		// rotation.
		float moveFactor = speed * Time.fixedDeltaTime / diff.magnitude;

		SetPosition(_myTransform.position + diff.normalized * speed * Time.fixedDeltaTime);

		// Once a step covers more than half the remaining distance, the waypoint counts as
		// reached.
		if(moveFactor <= 0.5f)
		{
			SetRotation(Quaternion.Slerp(_myTransform.rotation, waypoints[waypointIndex].rotation, moveFactor));
			return;
		}

		// speedchangefac[i] takes effect when waypoint i is reached. Indices past the array's end
		// keep the current speed.
		if(waypointIndex < speedchangefac.Length)
		{
			speed = speedchangefac[waypointIndex];
		}

		SetRotation(waypoints[waypointIndex].rotation);
		waypointIndex++;
	}
}
