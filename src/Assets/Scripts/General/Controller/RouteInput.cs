/*
 * Follows a chain of RouteInfo nodes, taking each node's position and data with speed multiplied
 * by speedFactor. hasTarget is false while routeInfo is null or destroyed, and TargetInput then
 * skips the update.
 */
using UnityEngine;

public sealed class RouteInput : TargetInput
{
	[SerializeField]
	private float speedFactor = 1f;

	public RouteInfo routeInfo;

	protected sealed override bool hasTarget
	{
		get
		{
			return this.routeInfo;
		}
	}

	protected sealed override void NextTarget(Player player)
	{
		// The next node becomes the target; what GetNext returns decides whether movement
		// continues.
		this.routeInfo = this.routeInfo.GetNext();
	}

	protected sealed override TargetInput.Data currentData
	{
		get
		{
			TargetInput.Data result = this.routeInfo.data;
			result.speed *= this.speedFactor;
			return result;
		}
	}

	protected sealed override Vector3 currentTarget
	{
		get
		{
			return this.routeInfo.transform.position;
		}
	}

	public void SetRouteInfo(RouteInfo routeInfo)
	{
		this.routeInfo = routeInfo;
	}
}
