/*
 * Drives a walker through three modes, Walk, Fall and Context, on top of Walker's physics. Each
 * FixedUpdate runs a fixed pipeline: devices, camera region, ground check, sinking, particles,
 * then steering and walking, and finally ground actions against the previous ground data. The
 * ground check calls back into EnterGround on landing, which raises the landing event and returns
 * to Walk. Leaving the ground, being pushed or being damaged switches to Fall, which detaches the
 * walker. Jump and move input arrive through handlers registered while the component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SimpleWalker : Walker
{
    private enum MovementType { Walk, Fall, Context }

    private bool shouldSkipGroundcheck;

    private MovementType movementType { get; set; }

    protected sealed override void StartMovement()
    {
        if (movementType == MovementType.Fall) Detach();
    }

    protected sealed override bool skipGroundcheck => shouldSkipGroundcheck;

    protected sealed override bool skipShadowGroundcheck => true;

    protected sealed override void SetWalkMovement()
    {
        SetMovementType(MovementType.Walk);
    }

    protected sealed override void SetFallMovement()
    {
        SetMovementType(MovementType.Fall);
    }

    protected sealed override void SetContextMovement()
    {
        SetMovementType(MovementType.Context);
    }

    /// <summary>
    /// Ignores a repeat of the current mode, so StartMovement, and the Detach it does in Fall, runs
    /// only on a real change.
    /// </summary>
    private void SetMovementType(MovementType newMovementType)
    {
        if (movementType == newMovementType) return;
        movementType = newMovementType;
        StartMovement();
    }

    /// <summary>
    /// The ground check is then skipped until a jump starts or the periodic reset in UpdateWalker
    /// clears the flag.
    /// </summary>
    public override void JumpLanding(Texture currentGroundTexture)
    {
        if (currentGroundOptions.type != GroundOptions.Type.Swim) onLand.Invoke();
        else onLandWater.Invoke();
        shouldSkipGroundcheck = true;
    }

    protected void OnEnable()
    {
        SwitchJumpAction(OnJumpStart, null);
        SwitchMoveChangedAction(OnMoveStart, OnMoveEnd);
    }

    private void OnDisable()
    {
        // Passing nulls unregisters the handlers, so a disabled walker reacts to no input.
        SwitchJumpAction(null, null);
        SwitchMoveChangedAction(null, null);
    }

    private void OnJumpStart()
    {
        switch (movementType)
        {
            // Jumping is allowed only in Walk and Context, so input during Fall is ignored. When
            // the walker is sunk into sinking ground, the jump only lifts it part of the way out.
            case MovementType.Walk:
            case MovementType.Context:
                if (currentGroundOptions.type == GroundOptions.Type.Sink && isSunken) SinkPart(0.125f, -0.25f);
                else Jump(jumpHeight);
                shouldSkipGroundcheck = false;
                break;
            default:
                break;
        }
    }

    protected sealed override bool canTalk => false;

    private void OnMoveStart()
    {
        if (!isGrounded) return;

        // Moving out of a contextual animation hands control back to Walk mode.
        if (movementType == MovementType.Context)
        {
            SetMovementType(MovementType.Walk);
        }

        if (movementType == MovementType.Walk && enabled) StartMovement();
    }

    private void OnMoveEnd()
    {
        if (!isGrounded) return;

        if (movementType == MovementType.Walk && enabled) StartMovement();
    }

    private void FixedUpdate()
    {
        UpdateDevices();

        CameraRegionUpdate();

        var oldGroundData = currentGroundData;
        DetachAndGroundCheck(center.position, groundCheckRadius, groundCheckDistance, SwimJump, EnterGround, skipGroundcheck);
        SinkUpdate(-floatRatio);

        GroundSetup(false);

        HandleParticles();

        UpdateWalker();

        MovingPlayerGroundActions(oldGroundData);
    }

    private void UpdateWalker()
    {
        // The condition is true on the last tick before fixedTime mod 0.2 reaches 0.1. With dt
        // 0.02 that is the tick at 0.08, since 0.10 mod 0.2 is 0.1. The skip flag therefore clears
        // about every 0.2 s.
        bool fixedResetTime = Time.fixedTime % 0.2f < 0.1f;
        bool fixedWillResetTime = (Time.fixedTime + Time.fixedDeltaTime) % 0.2f >= 0.1f;
        if (fixedResetTime && fixedWillResetTime)
        {
            shouldSkipGroundcheck = false;
        }

        if (absoluteMovement != Vector3.zero)
        {
            // The walker faces along the input projected onto the ground surface, or onto the
            // world horizontal while airborne.
            var dir = Vector3.ProjectOnPlane(absoluteMovement, isGrounded ? currentGroundData.normal : Vector3.up).normalized;
            Utilities.LookDirection(transform, dir, transform.up, 180f);
        }

        Walk(absoluteMovement);

        // Walking off an edge counts as falling.
        if (movementType == MovementType.Walk && !isGrounded) SetMovementType(MovementType.Fall);
    }

    public sealed override void OnPush()
    {
        SetMovementType(MovementType.Fall);
    }
}
