/*
 * Triggers jump, throw, attack and far attack on a player based on its distance to its target,
 * each with its own distance band and restart pause. Each update ThreatAction first matches the
 * threat state to whether a target exists. Then each TryAction reports entering or leaving its
 * band, and the player turns to face the target horizontally.
 */
using System;
using UnityEngine;

public sealed class QuadropusInput : Controller
{
	public float attackDistanceNear;

	public float attackDistanceFar;

	public float attackPause;

	public float farAttackDistanceNear;

	public float farAttackDistanceFar;

	public float farAttackPause;

	public float throwDistanceNear;

	public float throwDistanceFar;

	public float throwPause;

	public float jumpDistanceNear;

	public float jumpDistanceFar;

	public float jumpPause;

	private bool inAttackRange;

	private bool inFarAttackRange;

	private bool inThrowRange;

	private bool inJumpRange;

	private bool threat;

	private float attackStart;

	private float farAttackStart;

	private float throwStart;

	private float jumpStart;

	private float threatStart;

	/// <summary>
	/// Only starts are rate-limited; stops always pass. Example: pause 2 and a last start at 10
	/// block new starts until fixedTime exceeds 12.
	/// </summary>
	private void Action(bool start, ref float startTime, float pauseTime, QuadropusInput.ActionType action)
	{
		if (start)
		{
			if (startTime + pauseTime < Time.fixedTime)
			{
				startTime = Time.fixedTime;
			}
			else
			{
				return;
			}
		}
		action(start);
	}

	/// <summary>
	/// Bands include both ends. Action is called while in range and once on the step the distance
	/// leaves the band, which sends a single stop; outside the band nothing is sent.
	/// </summary>
	private void TryAction(float distance, float distanceNear, float distanceFar, ref bool inRange, ref float startTime, float pauseTime, QuadropusInput.ActionType action)
	{
		bool flag = distance >= distanceNear && distance <= distanceFar;
		if (inRange || flag)
		{
			inRange = flag;
			this.Action(inRange, ref startTime, pauseTime, action);
		}
	}

	/// <summary>
	/// Calls Threat only when the player gains or loses a target.
	/// </summary>
	private void ThreatAction(Player player)
	{
		if (!player.target && this.threat)
		{
			player.Threat(false);
			this.threat = false;
		}
		if (player.target && !this.threat)
		{
			player.Threat(true);
			this.threat = true;
		}
	}

	protected sealed override void OnPlayerUpdate(Player player)
	{
		this.ThreatAction(player);
		if (!player.target)
		{
			return;
		}
		// Distance is measured from this component's transform, not the player's.
		Vector3 vector = player.target.center.position - base.transform.position;
		float magnitude = vector.magnitude;
		this.TryAction(magnitude, this.jumpDistanceNear, this.jumpDistanceFar, ref this.inJumpRange, ref this.jumpStart, this.jumpPause, new QuadropusInput.ActionType(player.Jump));
		this.TryAction(magnitude, this.throwDistanceNear, this.throwDistanceFar, ref this.inThrowRange, ref this.throwStart, this.throwPause, new QuadropusInput.ActionType(player.Throw));
		this.TryAction(magnitude, this.attackDistanceNear, this.attackDistanceFar, ref this.inAttackRange, ref this.attackStart, this.attackPause, new QuadropusInput.ActionType(player.Attack));
		this.TryAction(magnitude, this.farAttackDistanceNear, this.farAttackDistanceFar, ref this.inFarAttackRange, ref this.farAttackStart, this.farAttackPause, new QuadropusInput.ActionType(player.FarAttack));
		// The player looks at the target at its own height, so it turns only around the vertical
		// axis.
		player.transform.LookAt(new Vector3(player.target.center.position.x, player.transform.position.y, player.target.center.position.z));
	}

	private delegate void ActionType(bool start);
}
