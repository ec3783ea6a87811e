/*
 * Steps the object toward each waypoint in turn by speed per physics update and eases its rotation
 * toward that waypoint's rotation. When it is close, it snaps to the rotation and moves on to the
 * next waypoint. After the last waypoint it loops, or, without repeat, it fires finishEvent and
 * disables itself.
 */
using UltEvents;
using UnityEngine;

public class SimpleFollowWaypoints : MaybePhysical {
	public Transform[] waypoints = default;
	[HideInInspector] public uint waypointIndex = 0;
	public float speed = default;
	public bool repeat = default;

	private bool pause = false;
	[SerializeField] private UltEvent finishEvent = null;
	
	private Transform currentWaypoint;
	private Transform nextWaypoint;

	protected virtual void RefreshPosition(Vector3 dir)
	{
		SetPosition(_myTransform.position + dir.normalized * speed * Time.fixedDeltaTime);
	}

	private void FixedUpdate() {
		if (pause)
			return;
		
		if (waypointIndex >= waypoints.Length)
			return;
		
		var dir = (waypoints[waypointIndex].position - _myTransform.position);
		RefreshPosition(dir);

		var t = speed * Time.fixedDeltaTime / dir.magnitude;
		
		// t below 0.5 means more than two steps remain. For example, with a step of 0.04 the
		// waypoint counts as reached within 0.08.
		if(t < 0.5f)
		{
			SetRotation(Quaternion.Slerp(_myTransform.rotation, waypoints[waypointIndex].rotation, t));
			return;
		}
		
		SetRotation(waypoints[waypointIndex].rotation);
		
		if(++waypointIndex >= waypoints.Length)
		{
			waypointIndex = 0;
			
			if(!repeat)
			{
				finishEvent.Invoke();
				
				enabled = false;
			}
		}
	}
	
	public void Pause()
	{
		pause = true;
	}
	
	public void Unpause()
	{
		pause = false;
	}
}
