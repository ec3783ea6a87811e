/*
 * A player that rolls like a wheel. Each fixed update builds a torque from three parts: rolling
 * about the right axis in proportion to input along the ground direction, driving spin about the
 * local up toward rotateSpeed, and stabilizing about the axis between local up and world up toward
 * stableSpeed. It always reports being grounded and exposes the computed local up.
 */
using UnityEngine;

#pragma warning disable IDE0090

[RequireComponent(typeof(DynamicBody))]
public sealed class WheelRoller : Player
{
	[SerializeField]
	float stableSpeed = 2f;
	[SerializeField]
	float rollSpeed = 2f;
	[SerializeField]
	float rotateSpeed = 2f;

	Vector3 _up = Vector3.up;

	public sealed override bool
	isGrounded
	{
		get
		{
			return true;
		}
	}

	public sealed override Vector3
	up
	{
		get
		{
			return _up;
		}
	}

	void FixedUpdate()
	{
		UpdateDevices();

		CameraRegionUpdate();

		var movementSideways
		= Vector3.Cross(transform.right, Vector3.up);
		var relativeMovement
		= Vector3.Dot(absoluteMovement, movementSideways)
		* transform.right;

		var localUp
		= Vector3.Cross(movementSideways, transform.right)
		.normalized;

		_up = localUp;

		// Angular velocity in radians per second divided by 2π gives revolutions per second, the
		// unit that the stableSpeed and rotateSpeed targets are compared in.
		var localRPS = body.angularVelocity / (2f*Mathf.PI);

		var rollDirection = relativeMovement * rollSpeed;

		var shouldStabilized
		= Vector3.Cross(localUp, Vector3.up);
		// Rotation around shouldStabilized.
		var currentStability
		= Vector3.Dot(localRPS, shouldStabilized);
		var stableDeviation = stableSpeed - currentStability;
		var stabilizing
		= shouldStabilized * stableDeviation;

		// Rotation around localUp.
		var localRotation
		= Vector3.Dot(localRPS, localUp);
		var rotateDeviation = rotateSpeed - localRotation;
		// The sign and size of the spin come from how far the input lies along the right axis.
		var rotationDirectin
		= Vector3.Dot(relativeMovement, absoluteMovement);
		var rotating
		= localUp * rotationDirectin * rotateDeviation;

		body.AddFrictionalTorque(rollDirection + stabilizing + rotating);
	}
}
