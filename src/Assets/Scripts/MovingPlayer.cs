/*
 * Turns a desired world-space movement into a forward drive force and a turn for a physics body.
 * Subclasses call DefaultMovementUpdate, which splits the movement into a forward component and a
 * clamped turn rate and then passes both to Walk. Walk applies each part only while moving or
 * looking is enabled. Both parts are scaled by the speed profile before being applied.
 */
using System;
using UltEvents;
using UnityEngine;

public abstract class MovingPlayer : BaseMovingPlayer
{
    [SerializeField]
    protected SpeedEvent speedSetter;
    protected PlayerUtilities.Speed speed { get; set; }

    [Serializable]
    protected sealed class SpeedEvent : UltEvent<float> { }
    
    public bool isMoving { get; private set; } = true;
    bool isLooking = true;

    public void StopMoving() => isMoving = false;
    public void ContinueMoving() => isMoving = true;
    public void StopLooking() => isLooking = false;
    public void ContinueLooking() => isLooking = true;

    protected void DefaultMovementUpdate()
    {
        // Only the component along the facing direction drives the body; sideways input turns the
        // body instead.
        var move = Vector3.Dot(absoluteMovement, transform.forward);
        // Signed angle over 90 and clamped: 45 degrees gives 0.5, while 90 degrees or more gives a
        // full turn of ±1.
        var turn = Mathf.Clamp(Vector3.SignedAngle(transform.forward, absoluteMovement, transform.up) / 90, -1f, 1f);
        body.currentFriction = body.currentFriction.Combine(new ObjectFriction(currentGroundOptions.friction, 0), 1);
        Walk(GroundSpeed(move), turn);
    }

    private void Move(float moveSpeed)
    {
        moveSpeed = speed.MoveSpeed(moveSpeed);
        var dir = transform.forward;
        if (isGrounded)
            dir = Vector3.ProjectOnPlane(dir, currentGroundData.normal).normalized;

        // Listeners receive the already scaled speed.
        speedSetter.Invoke(moveSpeed);
        body.AddFrictionalForce(dir * moveSpeed);
    }
    private void Turn(float turnSpeed)
    {
        turnSpeed *= speed.TurnSpeed(Vector3.Dot(body.velocity, transform.forward));
        // If any rotation axis is frozen, torque is not applied; the transform is rotated directly
        // at turnSpeed × 360 degrees per second over the fixed timestep.
        if ((body.constraints & RigidbodyConstraints.FreezeRotation) != 0) 
        {
            transform.Rotate(transform.up * turnSpeed * 360 * Time.fixedDeltaTime);
            return;
        }
        body.AddFrictionalTorque(transform.up * turnSpeed);
    }

    protected void Walk(float moveSpeed, float turnSpeed)
    {
        if (isMoving)
            Move(moveSpeed);
        else
            moveSpeed = 0;

        if (isLooking)
            Turn(turnSpeed);
    }
}
