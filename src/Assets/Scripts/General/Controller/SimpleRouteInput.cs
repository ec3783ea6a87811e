/*
 * Steers a player by setting absoluteMovement at a fixed speed toward the current target. The
 * target is either the next transform in the list, or the next point of a Catmull-Rom curve
 * sampled through them when walkCurves is set. Curve points are built once, on the first update,
 * from the positions at that time. Straight mode reads each transform's position when it becomes
 * the target. A target counts as reached within 0.25 units, with its height pinned to the
 * player's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public sealed class SimpleRouteInput : Controller
{
	public Transform[] targets;

	[SerializeField]
	private float speed;

	[SerializeField]
	private readonly uint accuracy = 4U;

	[SerializeField]
	private float curveAlpha = 0.5f;

	[SerializeField]
	private bool loop = true;

	[SerializeField]
	private bool walkCurves;

	private Vector3[] targetPositions;

	private Vector3 currentTarget;

	private int index;

	/// <summary>
	/// Sampled curve points, filled once in Init in curve mode only.
	/// </summary>
	private List<Vector3> calculatedPoints = new List<Vector3>();

	private int catmullIndex;

	private bool isJumping;

	private bool inited;

	/// <summary>
	/// Samples one curve segment per target index and joins them. index serves as the loop counter
	/// and is left at targets.Length. Init then picks the closest point as the start.
	/// </summary>
	private void Init(Player player)
	{
		this.targetPositions = new Vector3[this.targets.Length];
		for (int i = 0; i < this.targets.Length; i++)
		{
			this.targetPositions[i] = this.targets[i].position;
		}
		if (this.walkCurves)
		{
			this.index = 0;
			while (this.index < this.targets.Length)
			{
				this.calculatedPoints.AddRange(Utilities.FillCatmullRom(this.targetPositions, this.index, this.accuracy, this.curveAlpha));
				this.index++;
			}
		}
		this.UpdateTarget(player, true);
	}

	private void UpdateTarget(Player player, bool closest)
	{
		this.currentTarget = this.NextTarget(player, closest);
	}

	/// <summary>
	/// In straight mode closest is ignored. The first target from Init is therefore targets[1], or
	/// targets[0] when there is only one target.
	/// </summary>
	private Vector3 NextTarget(Player player, bool closest)
	{
		if (this.walkCurves)
		{
			// The curve index wraps at the end whatever loop says.
			if (this.catmullIndex >= this.calculatedPoints.Count)
			{
				this.catmullIndex = 0;
			}
			Vector3 result;
			if (!closest)
			{
				result = this.calculatedPoints[this.catmullIndex];
				this.catmullIndex++;
			}
			else
			{
				// Linear search for the sampled point nearest the player. catmullIndex is set to
				// that point itself, so the next regular call returns the same point again before
				// moving on.
				ValueTuple<Vector3, float> valueTuple = new ValueTuple<Vector3, float>(this.calculatedPoints[0], Vector3.Distance(this.calculatedPoints[0], player.transform.position));
				int item = 0;
				for (int i = 1; i < this.calculatedPoints.Count; i++)
				{
					float num = Vector3.Distance(this.calculatedPoints[i], player.transform.position);
					if (num < valueTuple.Item2)
					{
						valueTuple = new ValueTuple<Vector3, float>(this.calculatedPoints[i], num);
						item = i;
					}
				}
				result = valueTuple.Item1;
				this.catmullIndex = item;
			}
			return result;
		}
		if (this.targets.Length == 0)
		{
			return Vector3.zero;
		}
		// After the last target the index wraps to 0. Without loop the component disables itself
		// but still returns targets[0] as the final target.
		int num2 = this.index + 1;
		this.index = num2;
		if (num2 == this.targets.Length)
		{
			this.index = 0;
			if (!this.loop)
			{
				base.enabled = false;
			}
		}
		return this.targets[this.index].position;
	}

	protected sealed override void OnPlayerUpdate(Player player)
	{
		// Init runs once, on the first update.
		if (!this.inited)
		{
			this.Init(player);
			this.inited = true;
		}
		if (!player)
		{
			return;
		}
		if (player.isStunned)
		{
			return;
		}
		if (Vector3.Distance(player.transform.position, this.currentTarget) < 0.25f)
		{
			this.UpdateTarget(player, false);
		}
		// Pinning the target to the player's height keeps steering and the reach check horizontal.
		this.currentTarget.y = player.transform.position.y;
		Vector3 vector = this.currentTarget - player.transform.position;
		Quaternion quaternion = Quaternion.LookRotation(vector.normalized);
		Vector3.Angle(vector, player.transform.forward);
		// The step length always equals speed, however far the target is.
		Vector3 vector2 = this.speed * vector.normalized;
		float magnitude = vector2.magnitude;
		RaycastHit raycastHit;
		// For kinematic bodies a raycast the length of the step checks for obstacles. With
		// moveInput the step is shortened to the hit, for example speed 4 and a hit at 1 scale it
		// by 0.25; otherwise movement stops.
		if (player.body.isKinematic && Physics.Raycast(player.transform.position, vector2, out raycastHit, magnitude))
		{
			if (player.moveInput)
			{
				vector2 *= raycastHit.distance / magnitude;
			}
			else
			{
				vector2 = Vector3.zero;
			}
		}
		player.absoluteMovement = vector2;
	}
}
