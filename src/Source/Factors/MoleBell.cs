/*
 * Knocks a bell rigidbody away from the main player along referenceTransform's right axis and
 * keeps it moving with a steady push along its motion. It can also reset to its starting pose and
 * pass calls on to a mole.
 */
using UnityEngine;

#pragma warning disable IDE0090

public sealed class MoleBell : MonoBehaviour
{
	[SerializeField]
	float force;
	[SerializeField]
	float continousForce;

	[SerializeField]
	Transform referenceTransform = null;
	[SerializeField]
	Rigidbody rigidbody = null;
	[SerializeField]
	MoleCaller mole = null;

	Vector3 defaultPosition;
	Quaternion defaultRotation;

	void Awake()
	{
		defaultPosition = rigidbody.position;
		defaultRotation = rigidbody.rotation;
	}

	public void KnockBack()
	{
		var direction = GetDirection();
		var appliedForce = direction * force;
		// Velocity is cleared first, so every knock starts from rest and has the same strength.
		rigidbody.velocity = Vector3.zero;
		rigidbody.AddForce(-appliedForce, ForceMode.VelocityChange);
	}

	Vector3 GetDirection()
	{
		var playerPosition = PlayerInfo.GetMainPlayer().transform.position;
		var distanceToRef = playerPosition - rigidbody.position;
		// Only the player's offset along the right axis counts. Example: offset (3,0,4) with right
		// (1,0,0) gives direction (1,0,0), and KnockBack pushes by -force along x. A player with
		// no offset along that axis gives a zero direction, and nothing is pushed.
		var projectedDistance = Vector3.Project(distanceToRef, referenceTransform.right);
		return projectedDistance.normalized;
	}

	public void CallMole()
	{
		if(!mole.isActiveAndEnabled)
		{
			return;
		}
		mole.Appear();
	}

	public void ResetBell()
	{
		rigidbody.position = defaultPosition;
		rigidbody.rotation = defaultRotation;
		rigidbody.velocity = Vector3.zero;
	}

	void FixedUpdate()
	{
		// Adds continousForce per second along the current direction of motion; a body at rest
		// gets nothing, since its normalized velocity is zero.
		var continuousForce = rigidbody.velocity.normalized * continousForce * Time.fixedDeltaTime;
		rigidbody.AddForce(continuousForce, ForceMode.VelocityChange);
	}
}
