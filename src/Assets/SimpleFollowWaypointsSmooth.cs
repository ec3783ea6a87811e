/*
 * Moves by a lerp toward the waypoint that uses speed times the physics step as its fraction. Each
 * move is capped at five times that value, so motion slows near waypoints.
 */
using UnityEngine;

public sealed class SimpleFollowWaypointsSmooth : SimpleFollowWaypoints {
	protected override void RefreshPosition(Vector3 dir)
	{
		var dt = speed * Time.fixedDeltaTime;
		var newDist = 5f * dt;
		
		var sPos = Vector3.Lerp(_myTransform.position, waypoints[waypointIndex].position, dt);
		var distance = Vector3.Distance(_myTransform.position, sPos);
		
		if(distance > newDist)
		{
			SetPosition(_myTransform.position + dir.normalized * newDist);
		}
		else {
			SetPosition(sPos);
		}
	}
}
