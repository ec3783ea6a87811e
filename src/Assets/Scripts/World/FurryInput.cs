/*
 * Controls a creature that stays scared until the main player comes near, then follows, runs after
 * it or goes home depending on distances. Distances are measured to the main player's center,
 * while movement is written to the controlled player's absoluteMovement. Being found is saved
 * through Savegame, so an activated creature starts at home on the next load. The leash around
 * home grows with the number of saved activations under the index's context.
 */
using System;
using UnityEngine;

public sealed class FurryInput : Controller
{
	[SerializeField]
	private ActivationIndex index;
	[SerializeField]
	private Transform home;
	[SerializeField]
	private float followSpeed = 1f;
	[SerializeField]
	private float runSpeed = 2f;
	[SerializeField]
	private float homeSpeed = 1f;
	[SerializeField]
	private float randomSpeed = 1f;
	[SerializeField]
	private FloatRange randomDuration = new FloatRange(1f);
	[SerializeField]
	private float randomMovementRadius = 4f;
	private FurryInput.State state = FurryInput.State.Home;
	private float nextChangeTime;
	private Vector3 randomGoal;
	private float randomDirectionStrength;
	private bool movingRandom;
	[SerializeField, Range(0, 16)]
	private float minDistance = 2f;
	[SerializeField, Range(0, 64)]
	private float findDistance = 4f;
	[SerializeField, Range(0, 64)]
	private float followDistance = 8f;
	[SerializeField, Range(0, 256)]
	private float runDistance = 16f;
	[SerializeField, Range(0, 256)]
	private float initialDistance = 16f;
	[SerializeField, Range(0, 256)]
	private float additionalDistance = 16f;

	private void Start()
	{
		if (Savegame.self.activated.Contains(this.index))
		{
			this.state = FurryInput.State.Home;
			base.transform.position = this.home.position;
		}
		else
		{
			this.state = FurryInput.State.Scared;
		}
	}

	private void RandomNext(Player player)
	{
		// A new goal around the current position is picked after each randomDuration sample in
		// every state, but it is used only while following.
		this.nextChangeTime = Time.fixedTime + this.randomDuration.random;
		this.randomGoal = Utilities.RandomPosInCircle(base.transform.position, this.randomMovementRadius, player.transform.forward, player.transform.right);
		this.movingRandom = true;
	}

	protected sealed override void OnPlayerUpdate(Player player)
	{
		Vector3 position = PlayerInfo.GetMainPlayer().center.position;
		Vector3 vector = position - base.transform.position;
		float magnitude = vector.magnitude;
		if (Time.fixedTime >= this.nextChangeTime)
		{
			this.RandomNext(player);
		}
		switch (this.state)
		{
		default:
		{
			return;
		}
		case FurryInput.State.Scared:
		{
			// Once the main player is within findDistance, the creature starts following and the
			// activation is saved.
			if (magnitude > this.findDistance)
			{
				return;
			}
			this.state = FurryInput.State.Follow;
			Savegame.Activate(this.index);
			return;
		}
		case FurryInput.State.Home:
		{
			Vector3 vector2 = this.home.position - base.transform.position;
			float magnitude2 = vector2.magnitude;
			byte count = Savegame.self.activated.Count(this.index.context);
			// Leash radius is initialDistance + additionalDistance * count; for example 16 + 16 *
			// 2 = 48.
			float num = this.initialDistance + this.additionalDistance * (float)count;
			// The creature follows again only if the player is near and home is still within the
			// leash.
			if (magnitude < this.findDistance && magnitude2 < num)
			{
				this.state = FurryInput.State.Follow;
				return;
			}
			Vector3 vector3 = vector2 / magnitude2;
			// Movement is capped at homeSpeed. When home is closer than that, the whole remaining
			// vector is used, so the creature lands on home.
			player.absoluteMovement = ((this.homeSpeed >= magnitude2) ? vector2 : (vector3 * this.homeSpeed));
			return;
		}
		case FurryInput.State.Follow:
		case FurryInput.State.Run:
		{
			// Squared distance of the main player from home, compared with the squared leash, so
			// no square root is needed.
			float num2 = (position - this.home.position).sqrMagnitude;
			byte count2 = Savegame.self.activated.Count(this.index.context);
			float num3 = this.initialDistance + this.additionalDistance * (float)count2;
			// Within minDistance the creature holds still unless a random wander is in progress.
			if (!this.movingRandom && magnitude < this.minDistance)
			{
				return;
			}
			// Run starts at runDistance or more and Follow resumes at followDistance or less. With
			// 8 and 16, distances in between keep the current state.
			if (this.state == FurryInput.State.Follow)
			{
				if (magnitude >= this.runDistance)
				{
					this.state = FurryInput.State.Run;
				}
			}
			else if (magnitude <= this.followDistance)
			{
				this.state = FurryInput.State.Follow;
			}
			float num4 = (this.state == FurryInput.State.Follow) ? this.followSpeed : this.runSpeed;
			// If the main player has left the leash, the creature switches to Home and moves there
			// from the next update.
			if (num2 > num3 * num3)
			{
				this.state = FurryInput.State.Home;
				return;
			}
			// While following, a pending random goal comes first; the wander ends once the goal is
			// closer than randomSpeed.
			if (this.state == FurryInput.State.Follow && this.movingRandom)
			{
				Vector3 vector4 = this.randomGoal - base.transform.position;
				float magnitude3 = vector4.magnitude;
				if (magnitude3 < this.randomSpeed)
				{
					this.movingRandom = false;
					return;
				}
				player.absoluteMovement = vector4 * (this.randomSpeed / magnitude3);
				return;
			}
			else
			{
				Vector3 vector5 = vector / magnitude;
				player.absoluteMovement = ((num4 >= magnitude) ? vector : (vector5 * num4));
				return;
			}
		}
		}
	}

	private enum State
	{
		Scared,
		Home,
		Follow,
		Run
	}
}
