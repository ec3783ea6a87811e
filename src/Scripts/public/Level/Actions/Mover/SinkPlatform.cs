/*
 * Sinks a platform when a player stands on it and raises it after they leave. The state goes from
 * None to Triggered, which rumbles in place for delay seconds, then to Down, which sinks at speed
 * for duration seconds. Low waits for the player to step off, and Up retraces the path upward,
 * with time as the shared clock.
 */
using UnityEngine;

#pragma warning disable IDE0090

[RequireComponent(typeof(Rigidbody))]
public sealed class SinkPlatform : MonoBehaviour
                                 , StandAction
{
	[SerializeField]
	float duration = 4f;
	[SerializeField]
	float delay = 1f;
	[SerializeField]
	float speed = 4f;
	[SerializeField]
	float rumble = .1f;
	Vector3 offset = new Vector3(0f, 0f, 0f);
	enum MovementState
	{
		None,
		Triggered,
		Down,
		Up,
		Low
	}
	Rigidbody rigidbody;
	Vector3 initialPos;
	MovementState movementState = MovementState.None;
	bool shouldMoveUp = false;
	float time;
	Vector3 newVelocity;
	Vector3 force;

	void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();
		initialPos = transform.position;
	}

	void FixedUpdate()
	{
		switch(movementState)
		{
		case MovementState.Triggered:
			time += Time.fixedDeltaTime;
			if(time < delay)
			{
				offset.x = Mathf.Sin(time*100)*rumble;
				offset.z = Mathf.Cos(time*100)*rumble;
				transform.position = initialPos + offset;
				return;
			}
			movementState = MovementState.Down;
			break;
		case MovementState.Up:
			if(time > delay)
			{
				time -= Time.fixedDeltaTime;
				// Up runs time backward, so the height mirrors the descent. Once time drops to
				// delay, the platform snaps home and resets to None.
				rigidbody.MovePosition(initialPos + Vector3.down * (time - delay) * speed);
			}
			else
			{
				rigidbody.MovePosition(initialPos);
				time = 0f;
				movementState = MovementState.None;
			}
			break;
		case MovementState.Down:
			if(time < delay + duration)
			{
				time += Time.fixedDeltaTime;
				// offset keeps the last rumble displacement for the whole descent, while the
				// ascent leaves it out.
				rigidbody.MovePosition(initialPos + offset + Vector3.down * (time - delay) * speed);
			}
			else
			{
				movementState = MovementState.Low;
			}
			break;
		case MovementState.Low:
			if(shouldMoveUp)
			{
				movementState = MovementState.Up;
				shouldMoveUp = false;
			}
			break;
		}
	}

	public void OnStandEnter(BaseMovingPlayer who)
	{
		shouldMoveUp = false;
		// Stepping on while the platform rises enters Triggered with time still above delay, so it
		// switches to Down at once and sinks from its current depth without rumbling.
		if(movementState == MovementState.None || movementState == MovementState.Up)
			movementState = MovementState.Triggered;
	}

	public void OnStandExit(BaseMovingPlayer who)
	{
		shouldMoveUp = true;
	}

}
