/*
 * Base for players that walk on physics bodies. Movement steers velocity toward an input target
 * measured against restVelocity, so the walker keeps pace with moving ground. Jumps and pushes go
 * through Push, which also calls the subclass's OnPush. Damage, stuns, landing and contextual
 * animations call abstract mode hooks that subclasses implement. Update animates run speed and
 * keeps a raycast shadow under the walker. InitPlayer must run first to fetch the shadow renderer,
 * particle emission and collider.
 */
using UnityEngine;
using UltEvents;

[RequireComponent(typeof(CapsuleCollider))]
public abstract class Walker : BaseMovingPlayer
{
    [SerializeField]
    private Transform shadow;

    [SerializeField]
    private ParticleSystem smokeParticles;

    /// <summary>
    /// Probe radius used by subclasses in their ground check. _groundCheckRadius below only
    /// lengthens groundCheckDistance.
    /// </summary>
    [SerializeField]
    protected float groundCheckRadius = 0.2f;

    [SerializeField]
    private float defaultSpeed = 6f;

    [SerializeField]
    protected float runFactor = 2f;

    protected bool running;

    protected bool runRecover;

    public float speedFactor { get; set; } = 1f;

    protected bool allowRun = true;

    [SerializeField]
    private float _groundCheckRadius = 0.25f;

    [SerializeField]
    private float walkDustStrength = 2f;

    protected bool runActive => running && allowRun && !runRecover;

    [SerializeField]
    protected Vector3 jumpHeight = new Vector3(0f, 3f, 0f);

    [SerializeField]
    protected Vector3 swimJumpHeight = new Vector3(0f, 1f, 0f);

    [SerializeField]
    public UltEvent onJump;

    [SerializeField]
    public UltEvent onLand;

    [SerializeField]
    public UltEvent onLandWater;

    [SerializeField]
    public UltEvent onDamage;

    public Vector3 landingSmokeCorrection = new Vector3(0f, 0.2f, 0f);

    public Vector3 landingSmokeRotation = new Vector3(-90f, 0f, 0f);

    protected sealed override Transform offsetTransform => visuals.transform;

    private Renderer shadowRenderer;

    private ParticleSystem.EmissionModule emissionModule;

    protected CapsuleCollider collider;

    private int animationFrame;

    private Vector3 lastRestVelocity;

    protected float floatRatio;

    [SerializeField]
    public GameObject jumpLandingSmoke;

    [SerializeField]
    private GameObject stunStars;

    public abstract void JumpLanding(Texture currentGroundTexture);

    protected abstract void StartMovement();

    protected abstract void SetWalkMovement();

    protected abstract void SetFallMovement();

    protected abstract void SetContextMovement();

    public abstract void OnPush();

    protected sealed override void InitPlayer()
    {
        InitializeMovingPlayer();
        shadowRenderer = shadow.GetComponent<Renderer>();
        if (smokeParticles) emissionModule = smokeParticles.emission;
        collider = GetComponent<CapsuleCollider>();
        InitWalker();
    }

    protected sealed override void OnChangeGrounded(bool isGrounded)
    {
        RefreshGroundTexture();
    }

    protected void HandleParticles()
    {
        float speed = (body.velocity - restVelocity).magnitude;

        // Dust appears only above normal walking speed. At speed 10, defaultSpeed 6, speedFactor 1
        // and strength 2, the rate is sqrt(4)·2 = 4 per second.
        if (smokeParticles) emissionModule.rateOverTime = Mathf.Sqrt(Mathf.Max(speed - defaultSpeed * speedFactor, 0f)) * walkDustStrength;
    }

    public override void Run(bool start)
    {
        running = start;
    }

    protected virtual void InitWalker() { }

    public sealed override OffsetTransform center => new OffsetTransform(_myTransform, collider.center);

    protected virtual bool skipGroundcheck => false;

    protected virtual bool skipShadowGroundcheck => false;

    protected void Update()
    {
        if (!animationState.climb && moveInput && !resettingPeace) visuals.UpdateRunSpeed(absoluteMovement.magnitude);

        if (!skipShadowGroundcheck) ShadowGroundCheck();
    }

    protected void Walk(Vector3 moveDirection)
    {
        // Decays the leftover sideways velocity from pushes each tick.
        internalRestVelocity -= internalRestVelocity * Utilities.HalfTimeFactor(1f, Time.fixedDeltaTime);

        // Speed comes from the input's length before projection, so input of length 0.5 targets 3
        // units per second with defaultSpeed 6. The direction is normalized after projection, so a
        // zero input gives a zero target velocity.
        float direction = moveDirection.magnitude;
        float targetedSpeed = direction * defaultSpeed;

        moveDirection = Vector3.ProjectOnPlane(moveDirection, isGrounded ? currentGroundData.normal : up).normalized;

        Vector3 totalMovementVelocity = body.velocity - restVelocity;
        if (isGrounded)
        {
            // While grounded, moves the walker by the change in the ground's velocity along its
            // normal, so it keeps contact when the platform speeds up or slows vertically.
            _myTransform.position += Vector3.Project(restVelocity - lastRestVelocity, currentGroundData.normal) * Time.fixedDeltaTime;
        }
        else totalMovementVelocity = Vector3.ProjectOnPlane(totalMovementVelocity, Vector3.up);
        lastRestVelocity = restVelocity;
        // Closes part of the gap between the target velocity and the current velocity relative to
        // the ground each tick. The fraction depends on the ground's friction.
        Vector3 movementCorrection = (GroundSpeed(targetedSpeed) * moveDirection - totalMovementVelocity) * Utilities.HalfTimeFactor(currentGroundOptions.friction, Time.fixedDeltaTime);

        body.Accelerate(movementCorrection, isGrounded ? currentGroundData.rigidbody : null);

        float fallSpeed = Vector3.Dot(Vector3.down, body.velocity);
        // Caps downward speed near 18. At a fall speed of 20, an upward change of 2 is applied.
        if (fallSpeed > 18f)
        {
            body.Accelerate((fallSpeed - 18f) * Vector3.up);
        }
    }

    protected virtual bool shadowCheckActive => true;

    protected virtual float groundCheckDistance => defaultGroundCheckDistance + _groundCheckRadius;

    private void ShadowGroundCheck()
    {
        RaycastHit hit = new RaycastHit();

        // The shadow is hidden when the walker is sunk or when nothing is hit within 10 units
        // below the walker's center.
        bool shadowCheck = shadowCheckActive && !isSunken && Physics.Raycast(center.position, -_myTransform.up, out hit, 10f, collisionLayerMask, QueryTriggerInteraction.Ignore);

        if (shadowCheck)
        {
            // Lifts the shadow 0.01 off the surface so it does not flicker against the ground.
            shadow.position = hit.point + hit.normal * 0.01f;
        }
        // Toggles the shadow object only when visibility changes.
        if (shadowCheck != shadowRenderer.gameObject.activeSelf) shadowRenderer.gameObject.SetActive(shadowCheck);
    }

    protected void Jump(Vector3 height)
    {
        onJump.Invoke();

        // On non-magnetic ground the jump is made relative to world up.
        if (!currentGroundOptions.magnet) SetUp(Vector3.up);

        Vector3 jumpForce = Utilities.JumpForce(height.y, Physics.gravity.y) * _myTransform.up + height.x * _myTransform.right + height.z * _myTransform.forward;

        // The ground's jumpHeight scales the launch speed by sqrt(2·jumpHeight). A value of 0.5
        // leaves it unchanged and 2 doubles it, since launch speed grows with the square root of
        // height.
        jumpForce *= Mathf.Sqrt(currentGroundOptions.jumpHeight * 2f);

        Push(jumpForce);
    }

    /// <summary>
    /// Callback from the ground check. It clears sinking first so the jump leaves the water.
    /// </summary>
    protected void SwimJump()
    {
        if (!isGrounded) return;

        sinkRatio = 0f;

        Jump(swimJumpHeight);
    }

    protected virtual void StopMovement() { }

    /// <summary>
    /// Callback from the ground check on touchdown: the landing reaction runs first, then the
    /// walker returns to walking mode.
    /// </summary>
    protected void EnterGround(Texture currentGroundTexture)
    {
        JumpLanding(currentGroundTexture);
        SetWalkMovement();
    }

    protected sealed override void StartStun()
    {
        base.StartStun();
        StopMovement();
        stunStars.SetActive(true);
    }

    protected override void OnDamage(Entity attacker, Attacker.Data data)
    {
        base.OnDamage(attacker, data);
        // Knocks the walker off its ground and into Fall mode before the damage visuals refresh.
        Detach();
        SetFallMovement();
        onDamage.Invoke();
        animationState.damage = true;
        animationState.RefreshVisuals(this);
    }

    protected sealed override void StopStun()
    {
        base.StopStun();

        StartMovement();

        stunStars.SetActive(false);
    }

    public sealed override void ContextAnimation(uint index)
    {
        if (visuals) visuals.PlayContextual(index);
        SetContextMovement();
    }

    public sealed override void Push(Vector3 force)
    {
        if (isSunken) sinkRatio = 0f;
        // Stores the sideways part of the push so it can decay gradually in Walk.
        internalRestVelocity += Vector3.ProjectOnPlane(force, _myTransform.up);
        // The change cancels the current velocity along up, so the push's upward part replaces the
        // vertical motion instead of adding to it. It also carries the ground's sideways velocity.
        body.Accelerate(force - Vector3.Project(body.velocity, _myTransform.up) + Vector3.ProjectOnPlane(restVelocity, _myTransform.up), isGrounded ? currentGroundData.rigidbody : null);
        OnPush();
    }
}
