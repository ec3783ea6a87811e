/*
 * Drives a player who rides on barrels. While idle, each physics step pins the player 0.7 units
 * above the current barrel and turns them toward the input. It then picks and highlights the best
 * other barrel within maximumDistance and maximumAngle of that direction. A jump press launches a
 * parabola to that barrel, or a hop in place if none is chosen. A second press mid-jump switches
 * to flying. Touching a BarrelObstacle, or losing the current barrel, kills the player and
 * respawns them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public sealed class BarrelJumper : Player
{
	[SerializeField] private Barrel barrel;
	[SerializeField] private float maximumAngle = 30.0f;
	[SerializeField] private float maximumDistance = 2.5f;
	[SerializeField] private float jumpDuration = 0.5f;
	[SerializeField] private float flyDuration = 0.5f;
	[SerializeField] private float localJumpDuration = 1.0f;
	[SerializeField] private float localFlyDuration = 1.0f;
	[SerializeField] private float jumpHeight = 2.5f;
	[SerializeField] private float localJumpHeight = 2.5f;
	[SerializeField] private UltEvent onJump;
	[SerializeField] private UltEvent onBeeJump;
	[SerializeField] private UltEvent onLand;
	[SerializeField] private UltEvent onDie;
	[SerializeField] private UltEvent onHighlight;
	[SerializeField] private UltEvent onHighlightEnd;

	private Barrel targetBarrel;
	private bool dead;
	private Coroutine jumping;
	/// <summary>
	/// The jumping coroutine handle is the only jump state: the player counts as grounded exactly
	/// when no jump coroutine runs.
	/// </summary>
	public override bool isGrounded => jumping == null;

	/// <summary>
	/// Only swaps the reference; Enter is not called on the new barrel.
	/// </summary>
	public void SetBarrel(Barrel barrel)
	{
		this.barrel = barrel;
	}

	private void OnEnable()
	{
		// The jump handler has no release action; movement start and end toggle the grind
		// animation.
		SwitchJumpAction(OnJumpStart, null);
		SwitchMoveChangedAction(OnMoveStart, OnMoveEnd);
	}

	/// <summary>
	/// The jump is stopped first so its coroutine cannot later fire landing events. The dead flag
	/// then makes FixedUpdate and OnJumpStart do nothing, and this class never clears it.
	/// </summary>
	private void Kill()
	{
		if(!(jumping is null))
		{
			StopCoroutine(jumping);
			jumping = null;
		}

		onDie.Invoke();
		PlayerInfo.Respawn();
		dead = true;
		animationState.damage = true;
		animationState.RefreshVisuals(this);
	}

	private void OnTriggerEnter(Collider col)
	{
		if(col.GetComponent<BarrelObstacle>())
		{
			Kill();
		}

	}

	private void HighlightOn(Barrel barrel)
	{
		if(!barrel)
		{
			return;
		}
		barrel.HighlightOn();
		onHighlight.Invoke();
	}

	private void HighlightOff(Barrel barrel)
	{
		if(!barrel)
		{
			return;
		}
		barrel.HighlightOff();
		onHighlightEnd.Invoke();
	}

	private void FixedUpdate()
	{
		UpdateDevices();

		if(dead)
		{
			return;
		}

		// A destroyed or unset barrel, for example one that vanished during a jump, kills the
		// player.
		if(!barrel)
		{
			Kill();
			return;
		}

		if(!(jumping is null))
		{
			return;
		}
		// Facing uses the barrel's up axis, and the position is re-pinned every idle step, so the
		// player follows a barrel that moves or tilts.
		transform.LookAt(transform.position + absoluteMovement, barrel.transform.up);
		transform.position = barrel.transform.position + barrel.transform.up * 0.7f;

		// With no input, any highlight is cleared and no target stays selected.
		if(absoluteMovement == Vector3.zero)
		{
			HighlightOff(targetBarrel);
			targetBarrel = null;
			return;
		}

		Barrel lastBarrel = targetBarrel;
		targetBarrel = null;
		// maxAngle shrinks to each accepted angle, so the smallest angle wins. For example, with
		// the default 30°, candidates at 20° and 10° within 2.5 units give the 10° one, and one at
		// 35° is ignored. Distance is measured from center, not from the transform.
		float maxAngle = maximumAngle;
		Vector3 absNormalized = absoluteMovement.normalized;
		foreach(Barrel currentBarrel in FindObjectsOfType<Barrel>())
		{
			if(!currentBarrel.enabled || currentBarrel == barrel)
			{
				continue;
			}

			Vector3 diff = currentBarrel.transform.position - center.position;

			if(diff.magnitude > maximumDistance)
			{
				continue;
			}

			float angle = Vector3.Angle(diff, absNormalized);

			if(angle > maxAngle)
			{
				continue;
			}

			maxAngle = angle;
			targetBarrel = currentBarrel;
		}

		// Highlight events fire only when the chosen barrel changes, not on every step.
		if(targetBarrel == lastBarrel)
		{
			return;
		}

		HighlightOff(lastBarrel);
		HighlightOn(targetBarrel);
	}

	private void OnJumpStart()
	{
		if(dead)
		{
			return;
		}

		// A second press during a jump that is not already flying starts flying. With a target,
		// the parabola restarts with flyDuration. Without one, JumpingSimple sees the fly flag
		// after its next step and switches to its flying phase.
		if(!(jumping is null) && !animationState.fly)
		{
			onBeeJump.Invoke();
			animationState.fly = true;
			cursor.gameObject.SetActive(false);
			animationState.RefreshVisuals(this);

			if(targetBarrel)
			{
				StopCoroutine(jumping);
				jumping = StartCoroutine(Jumping(flyDuration));
			}

			return;
		}

		if(!(jumping is null))
		{
			return;
		}

		onJump.Invoke();

		if(!targetBarrel)
		{
			jumping = StartCoroutine(JumpingSimple(localJumpDuration, localFlyDuration));
		}
		else
		{
			jumping = StartCoroutine(Jumping(jumpDuration));
		}

		animationState.RefreshVisuals(this);
	}

	private IEnumerator Jumping(float duration)
	{
		// The old barrel is left, and the target becomes the current barrel before the flight
		// starts, so a target destroyed mid-air makes FixedUpdate kill the player.
		if(barrel != targetBarrel)
		{
			barrel.Leave();
			barrel = targetBarrel;
		}

		HighlightOff(targetBarrel);
		// The arc ends 0.7 units above the target barrel, the same offset FixedUpdate pins to, and
		// jumpHeight is passed as the arc's upward offset.
		yield return Utilities.UnscaledParabolaMovement(transform, new OffsetTransform(targetBarrel.transform, Vector3.up * 0.7f), Vector3.up * jumpHeight, duration);

		// The target was destroyed mid-flight. Clearing the handle lets the next FixedUpdate find
		// the barrel gone and call Kill.
		if(!targetBarrel)
		{
			jumping = null;
			yield break;
		}

		barrel.Enter();
		// Clearing the target makes FixedUpdate choose afresh from the new barrel.
		targetBarrel = null;
		jumping = null;

		animationState.fly = false;
		cursor.gameObject.SetActive(true);
		animationState.RefreshVisuals(this);
		onLand.Invoke();
	}

	private IEnumerator JumpingSimple(float jumpDuration, float flyDuration)
	{
		// The hop leaves and re-enters the same barrel, following it while it moves.
		barrel.Leave();
		float startOffset = 0.0f;
		float time = 0.0f;

		while(time < jumpDuration)
		{
			float factor = time / jumpDuration;
			factor = factor - 0.5f;
			// The curve 1 − 4(t − 0.5)² is 0 at the start and end and 1 at the midpoint. At t =
			// 0.25 it gives 1 − 4·0.0625 = 0.75 of localJumpHeight.
			factor = 1.0f - factor * factor * 4.0f;
			transform.position = barrel.transform.position + barrel.transform.up * 0.7f + Vector3.up * factor * localJumpHeight;
			yield return Utilities.yieldFixedUpdate;

			if(animationState.fly)
			{
				// Stores the height reached, so the flying arc starts from there instead of
				// jumping back to the ground.
				startOffset = factor;
				break;
			}

			time += Time.fixedDeltaTime;
		}

		if(animationState.fly)
		{
			time = 0.0f;

			while(time < flyDuration)
			{
				float factor = time / flyDuration;
				factor = factor - 0.5f;
				factor = 1.0f - factor * factor * 4.0f;
				// The blend runs from the stored height at time 0 toward a fresh arc, whose end
				// nears 0, so the flight ends back on the barrel.
				factor = Mathf.Lerp(startOffset, factor, time / flyDuration);
				transform.position = barrel.transform.position + barrel.transform.up * 0.7f + Vector3.up * factor * localJumpHeight;
				yield return Utilities.yieldFixedUpdate;
				time += Time.fixedDeltaTime;
			}
		}

		barrel.Enter();
		jumping = null;
		animationState.fly = false;
		cursor.gameObject.SetActive(true);
		animationState.RefreshVisuals(this);
		onLand.Invoke();
	}

	private void OnMoveStart()
	{
		animationState.grind = true;
		animationState.RefreshVisuals(this);
	}

	private void OnMoveEnd()
	{
		animationState.grind = false;
		animationState.RefreshVisuals(this);
	}
}
