/*
 * Walks a player through a serialized list of waypoints in order, handing TargetInput each
 * waypoint's position and movement data with speed multiplied by speedFactor. When TargetInput
 * reports a waypoint reached, NextTarget fires that waypoint's event and moves the index on.
 */
using UnityEngine;

public sealed class LinearRouteInput : TargetInput
{
	[SerializeField]
	private LinearRouteInfo[] routeInfos;
	[SerializeField]
	private float speedFactor = 1f;
	[SerializeField]
	private bool loop = true;
	private uint routeIndex;

	protected sealed override bool hasTarget
	{
		get
		{
			return true;
		}
	}

	protected sealed override void NextTarget(Player player)
	{
		this.routeInfos[(int)this.routeIndex].reachEvent.Invoke();
		uint num = this.routeIndex + 1U;
		this.routeIndex = num;
		// With 3 entries, reaching index 2 makes num 3, so the index wraps to 0; without loop the
		// component disables itself right after that wrap.
		if (num == (uint)this.routeInfos.Length)
		{
			this.routeIndex = 0U;
			if (!this.loop)
			{
				base.enabled = false;
			}
		}
	}

	protected sealed override TargetInput.Data currentData
	{
		get
		{
			TargetInput.Data result = this.routeInfos[(int)this.routeIndex].data;
			result.speed *= this.speedFactor;
			return result;
		}
	}

	protected sealed override Vector3 currentTarget
	{
		get
		{
			return this.routeInfos[(int)this.routeIndex].transform.position;
		}
	}
}
