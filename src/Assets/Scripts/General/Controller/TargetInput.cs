/*
 * Base class for controllers that move a player through a series of targets supplied by subclasses
 * through currentTarget, currentData and NextTarget. When the player comes within a target's
 * range, it advances and starts a wait of that data's waitTime. During the wait movement is not
 * updated, and a positive actionCooldown repeats the action. Otherwise movement points straight at
 * the target at the data's speed.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public abstract class TargetInput : Controller
{
	private float startTime;

	private float waitTime;

	private float cooldown;

	protected abstract void NextTarget(Player player);

	protected abstract Vector3 currentTarget { get; }

	protected abstract TargetInput.Data currentData { get; }

	protected virtual bool hasTarget
	{
		get
		{
			return true;
		}
	}

	protected sealed override void OnPlayerUpdate(Player player)
	{
		if (!this.hasTarget)
		{
			return;
		}
		if (PlayerInfo.blocked)
		{
			// Blocking stops movement instead of leaving the last value in place.
			player.absoluteMovement = Vector3.zero;
			return;
		}
		TargetInput.Data currentData = this.currentData;
		Vector3 currentTarget = this.currentTarget;
		// On the step a target is reached, the data is the reached target's. On later steps of the
		// wait, currentData already belongs to the next target.
		if (currentData.InRange(player, currentTarget))
		{
			this.waitTime = currentData.waitTime;
			this.startTime = Time.fixedTime;
			this.NextTarget(player);
			// A zero cooldown fires the action once on arrival.
			if (currentData.actionCooldown == 0f)
			{
				player.ApplyAction(currentData.action, true);
			}
		}
		if (Time.fixedTime <= this.startTime + this.waitTime)
		{
			if (currentData.actionCooldown > 0f)
			{
				// cooldown is not reset on arrival, so leftover time carries into the next wait.
				// Example: 0.5 with a 0.02 step fires about every 25 steps.
				this.cooldown -= Time.fixedDeltaTime;
				if (this.cooldown <= 0f)
				{
					player.ApplyAction(currentData.action, true);
					this.cooldown += currentData.actionCooldown;
				}
			}
			return;
		}
		Vector3 position = player.center.position;
		player.absoluteMovement = (currentTarget - position).normalized * currentData.speed;
	}

	[Serializable]
	public struct Data
	{
		public float range;

		public float speed;

		public Player.Action action;

		public float waitTime;

		public bool exact;

		public float actionCooldown;

		/// <summary>
		/// When exact is false, both points are projected onto the plane perpendicular to
		/// player.up, so only horizontal distance counts. The range limit is exclusive.
		/// </summary>
		public bool InRange(Player player, Vector3 targetPosition)
		{
			Vector3 a = player.center.position;
			if (!this.exact)
			{
				a = Vector3.ProjectOnPlane(a, player.transform.up);
				targetPosition = Vector3.ProjectOnPlane(targetPosition, player.transform.up);
			}
			return Vector3.Distance(a, targetPosition) < this.range;
		}
	}
}
