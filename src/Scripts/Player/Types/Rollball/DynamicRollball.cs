/*
 * Rolling-ball player driven by physics. Each physics step it updates input devices and the camera
 * region, then probes the ground. It then eases currentMovement toward input times movementSpeed,
 * spins the visual ball to match and turns the movement into velocity changes on the body. Last,
 * it runs ground actions against the previous ground data. Jumping is hooked up only when canJump
 * is set.
 */
using UnityEngine;
using UltEvents;

public sealed class DynamicRollball : BaseMovingPlayer {
    [SerializeField]
    float radius = 1;
    [SerializeField]
    float rollStrength = 1;
    [SerializeField]
    float jumpHeight = 1;
    [SerializeField]
    float movementSpeed = 8;
    [SerializeField]
    Transform visualBall;
    [SerializeField]
    float rollSpeed = 1;
    [SerializeField]
    bool canJump;
    [SerializeField]
    UltEvent onStartMoving;
    [SerializeField]
    UltEvent onEndMoving;
    Vector3 currentMovement;
    bool isRolling;

    protected sealed override Transform offsetTransform {
        get { return visualBall; }
    }
    public sealed override OffsetTransform center {
        get { return new OffsetTransform(visualBall.position); }
    }

    public override void SetTransform(Transform goal) {
        transform.rotation = goal.rotation;
        // Puts the ball's center one radius above the goal along the goal's up, so the ball rests
        // on the surface.
        transform.position = goal.position + goal.up * radius;
    }

    protected sealed override void InitPlayer() {
        InitializeMovingPlayer();
    }

    void OnEnable() {
        if (canJump)
            SwitchJumpAction(OnJumpStart, null);
    }
    void OnDisable() {
        if (canJump)
            SwitchJumpAction(null, null);
    }
    void OnJumpStart() {
        if (isGrounded) {
            // On sinking ground while sunken, a jump press calls SinkPart instead of jumping.
            if (currentGroundOptions.type == GroundOptions.Type.Sink && isSunken) {
                SinkPart(0.125f, -0.125f);
            }
            else {
                Detach();
                body.Accelerate(up * Utilities.JumpForce(jumpHeight, Physics.gravity.y));
            }
        }
    }

    void Walk(Vector3 moveDirection) {
        float magnitude = moveDirection.magnitude;
        moveDirection.Normalize();

        Vector3 velocity = body.velocity - restVelocity;
        // Velocity along the ground normal, or vertical velocity when airborne, is left out, so
        // only motion along the surface is steered.
        Vector3 remainingVelocity = isGrounded ? velocity - Vector3.Project(velocity, currentGroundData.normal)
            : Vector3.ProjectOnPlane(velocity, Vector3.up);

        Vector3 acc = (GroundSpeed(magnitude) * moveDirection - remainingVelocity)
            * Utilities.HalfTimeFactor(currentGroundOptions.friction, Time.fixedDeltaTime);

        // When grounded, the ground's rigidbody receives the opposite push.
        body.Accelerate(acc, isGrounded ? currentGroundData.rigidbody : null);

        bool oldIsRolling = isRolling;
        // A threshold of 0.1 on squared speed is about 0.32 units per second; the events fire only
        // when the state flips.
        isRolling = body.velocity.sqrMagnitude > 0.1f;
        if (isRolling != oldIsRolling) {
            (isRolling ? onStartMoving : onEndMoving).Invoke();
        }
    }

    void FixedUpdate() {
        if (body.isKinematic) return;
        UpdateDevices();
        CameraRegionUpdate();
        // Kept so the ground actions can compare the old ground with the newly probed one.
        PlayerUtilities.GroundData oldGroundData = currentGroundData;
        MovingPlayerGroundUpdates(transform.position, radius * 0.5f,
            isGrounded ? radius * 3f : radius * 2.5f, false);
        CustomMovementUpdate();
        MovingPlayerGroundActions(oldGroundData);
    }

    void CustomMovementUpdate() {
        body.normal = up;

        if (currentGroundOptions) {
            body.currentFriction = body.currentFriction.Combine(
                new ObjectFriction(currentGroundOptions.friction, 0), 1);
        }
        // Spin angle in degrees per step: with radius 1, speed 8, fixedDeltaTime 0.02 and
        // rollSpeed 1, 0.16 × 360/π gives about 18.3, around an axis perpendicular to both up and
        // the movement.
        visualBall.Rotate(Vector3.Cross(up, currentMovement).normalized, Time.fixedDeltaTime / radius
            * currentMovement.magnitude * 360 / Mathf.PI * rollSpeed);
        currentMovement += (absoluteMovement * movementSpeed - currentMovement) *
            Utilities.HalfTimeFactor(rollStrength, Time.fixedDeltaTime);
        Walk(currentMovement);
    }
    public void SetSpeed(float speed) {
        movementSpeed = speed;
    }
}
