/*
 * Pulls a rigidbody back toward the position it had on Awake, like a damped spring. Each fixed
 * step changes velocity by the offset divided by duration, minus friction times the current
 * velocity. Example: 6 units away with duration 60 adds 0.1 per step.
 */
using UnityEngine;

#pragma warning disable IDE0090

public sealed class MovePoint : MonoBehaviour
{
	[SerializeField]
	float duration = 60f;
	[SerializeField]
	float friction = .25f;
	[SerializeField]
	Vector3 point;

	Rigidbody thisRigidbody;
	Vector3 newVelocity;
	Vector3 force;

	void Awake()
	{
		thisRigidbody = GetComponent<Rigidbody>();
		point = transform.position;
	}

	void FixedUpdate()
	{
		force = (point - transform.position)/duration - thisRigidbody.velocity*friction;
		thisRigidbody.AddForce(force, ForceMode.VelocityChange);
	}
}
