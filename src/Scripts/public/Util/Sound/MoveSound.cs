/*
 * Sets moveSource's volume from the rigidbody's speed while the body touches anything. onImpact
 * fires when the velocity changes by more than impactVelocity within one fixed step.
 */
using UltEvents;
using UnityEngine;

#pragma warning disable IDE0090

[RequireComponent(typeof(Rigidbody))]
public sealed class MoveSound : MonoBehaviour
{
	[SerializeField]
	float minimumMoveSpeed = 1f;
	[SerializeField]
	float maximumMoveSpeed = 2f;
	[SerializeField]
	float maximumMoveVolume = 0.5f;

	[SerializeField]
	float impactVelocity = 8f;

	[SerializeField]
	AudioSource moveSource = null;
	[SerializeField]
	UltEvent onImpact = default;

	/// <summary>
	/// Number of current contacts, raised on collision enter and lowered on exit; a volume above
	/// zero needs at least one.
	/// </summary>
	uint count;

	[SerializeField]
	Rigidbody rigidbody = null;
	Vector3 previousVelocity;

	void OnCollisionEnter(
		Collision col
	)
	{
		++count;
	}

	void OnCollisionExit(
		Collision col
	)
	{
		--count;
	}

	void FixedUpdate()
	{
		var trueVelocity = rigidbody.velocity;
		var absTrueVelocity = trueVelocity.magnitude;
		var derivative = (trueVelocity - previousVelocity).magnitude;
		previousVelocity = trueVelocity;

		var volume = 0f;
		if(count > 0f)
		{
			if(absTrueVelocity >= maximumMoveSpeed)
			{
				volume = maximumMoveVolume;
			}
			else if(absTrueVelocity > minimumMoveSpeed)
			{
				// Example: speed 1.5 with minimum 1 and maximum volume 0.5 gives a volume of 0.25,
				// and at speed 2 or more the volume is held at 0.5.
				volume = (absTrueVelocity - minimumMoveSpeed) * maximumMoveVolume;
			}
		}
		moveSource.volume = volume;
		if(derivative > impactVelocity)
		{
			onImpact.Invoke();
		}
	}
}
