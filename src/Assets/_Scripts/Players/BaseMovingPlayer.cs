/*
 * Grounds a physics-driven player each fixed step and sinks it into soft or swim ground. A
 * spherecast ground check picks the current ground, its options and velocity, and stores them in
 * state that the sinking, speed and stand-action code reads later. The usual order per step is the
 * detach or ground check, then SinkUpdate, then GroundSetup, which pulls the body onto the ground
 * and aligns its up axis. Sinking is a ratio that scales a visual offset, and the player is killed
 * when it reaches 1 on Always-sink ground. InitializeMovingPlayer must run in Awake before any of
 * this.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UltEvents;
using UnityEngine;

[RequireComponent(typeof(DynamicBody))]
public abstract class BaseMovingPlayer : Player
{
    /// <summary>
    /// Set by Detach and cleared by the next DetachAndGroundCheck, which then forces the player
    /// ungrounded for that step; until then MovingUp also reports true.
    /// </summary>
    private bool detach;

    /// <summary>
    /// Always lets Sink ground keep drowning the player, OnlySwim only sinks it halfway on Sink
    /// ground like swim, and Never disables sinking entirely.
    /// </summary>
    private enum SinkType
    {
        Always,
        OnlySwim,
        Never
    }

    protected delegate void TextureCall(Texture texture);

    [SerializeField] private SoundSet defaultStepSound;
    private SoundSet currentStepSound;
    private Texture currentGroundTexture;
    [SerializeField] private TextureSoundMappings textureSounds;
    /// <summary>
    /// Built from textureSounds in InitializeMovingPlayer; when it stays null, step sounds always
    /// fall back to defaultStepSound.
    /// </summary>
    public Dictionary<Texture, SoundSet> textureSoundMappings;
    private bool isSinking;
    /// <summary>
    /// Scaled by sinkRatio plus any custom offset in SinkUpdate, so with this default a ratio of
    /// 0.5 lowers the visual half a unit.
    /// </summary>
    [SerializeField] private Vector3 sunkenOffset = new Vector3(0, -1f, 0);
    [SerializeField] private SinkType sinkType;
    [SerializeField] private float sinkSpeed = 1f;
    [SerializeField] private float unsinkSpeed = 2f;
    /// <summary>
    /// The amount that the player is sunken into the water.
    /// </summary>
    protected float sinkRatio;
    [HideInInspector] public GroundOptions currentGroundOptions;
    private Texture soundGroundTexture;

    /// <summary>
    /// The grounded distance is used while standing and the shorter fall distance while airborne,
    /// chosen by defaultGroundCheckDistance.
    /// </summary>
    [SerializeField] private float groundCheckDistanceGrounded = 1f;
    [SerializeField] private float groundCheckDistanceFall = 0.5f;
    /// <summary>
    /// Whether or not the player is affected by gravity. Useful for some cutscenes.
    /// </summary>
    public bool gravity = true;

    /// <summary>
    /// Should we force the player current texture to refresh.
    /// </summary>
    [SerializeField] private bool refreshGround;

    [SerializeField] private Attacker.Data groundDamage;
    [SerializeField] private UltEvent onGroundDamage;
    /// <summary>
    /// Local position of offsetTransform captured at initialization; SinkUpdate always offsets from
    /// it, so it must be read before any sinking moves the transform.
    /// </summary>
    protected Vector3 defaultOffset;
    private RotationStabilizer stabilizer;

    protected abstract Transform offsetTransform { get; }

    public void Detach()
    {
        this.detach = true;
    }

    /// <summary>
    /// True when the velocity relative to a moving reference has a positive component along
    /// direction, so riding a rising platform does not count as moving up.
    /// </summary>
    protected bool Moving(Vector3 direction, Vector3 relativeVelocity)
    {
        return Vector3.Dot(this.body.velocity - relativeVelocity, direction) > 0;
    }

    protected bool MovingUp(Vector3 relativeVelocity)
    {
        return this.detach || this.Moving(up, relativeVelocity);
    }

    protected bool MovingUp()
    {
        return this.MovingUp(this.restVelocity);
    }

    /// <summary>
    /// Ignored while a sinking coroutine is running, so two coroutines never change sinkRatio at
    /// the same time.
    /// </summary>
    protected void Sink(bool sink, float seconds)
    {
        if (!this.isSinking)
        {
            this.StartCoroutine(Sinking(sink, seconds));
        }
    }

    protected void SinkPart(float seconds, float height)
    {
        if (!this.isSinking)
        {
            this.StartCoroutine(SinkingPart(seconds, height));
        }
    }

    /// <summary>
    /// If the player is sunken at all.
    /// </summary>
    public bool isSunken
    {
        get
        {
            return this.sinkRatio > 0;
        }
    }

    /// <summary>
    /// Moves sinkRatio to 0.5 or to 0 once per fixed step. With seconds 0.25, sinkSpeed 1 and a
    /// 0.02 step it adds 0.08 each step, going 0.48 to 0.56 on the seventh, and the final line
    /// snaps that overshoot back to 0.5.
    /// </summary>
    private IEnumerator Sinking(bool sink, float seconds)
    {
        this.isSinking = true;
        if (sink)
        {
            while (this.sinkRatio < 0.5f)
            {
                this.sinkRatio += Time.fixedDeltaTime / seconds * this.sinkSpeed;
                yield return Utilities.yieldFixedUpdate;
            }
        }
        else
        {
            while (this.sinkRatio > 0)
            {
                this.sinkRatio -= Time.fixedDeltaTime / seconds * this.unsinkSpeed;
                yield return Utilities.yieldFixedUpdate;
            }
        }
        this.sinkRatio = sink ? 0.5f : 0;
        this.isSinking = false;
    }

    /// <summary>
    /// Adds exactly height times sinkSpeed spread over seconds. With height 0.1, seconds 0.05, step
    /// 0.02 and sinkSpeed 1 the rate is 2, the loop adds 0.04 twice and the leftover 0.01 s adds
    /// the last 0.02.
    /// </summary>
    private IEnumerator SinkingPart(float seconds, float height)
    {
        this.isSinking = true;
        var heightPerSecond = height / seconds * this.sinkSpeed;
        var time = seconds;
        while (time > Time.fixedDeltaTime)
        {
            this.sinkRatio += heightPerSecond * Time.fixedDeltaTime;
            time -= Time.fixedDeltaTime;
            yield return Utilities.yieldFixedUpdate;
        }
        this.sinkRatio += heightPerSecond * time;
        this.isSinking = false;
    }

    /// <summary>
    /// Reads only the current options, so GroundCheck samples it before and after updating them to
    /// notice the player leaving sink or swim ground.
    /// </summary>
    private bool canSink
    {
        get
        {
            if (!this.currentGroundOptions)
            {
                return false;
            }
            if (this.sinkType == SinkType.Never)
            {
                return false;
            }
            switch (this.currentGroundOptions.type)
            {
                case GroundOptions.Type.Sink:
                case GroundOptions.Type.Swim:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// If the character is on the current ground.
    /// </summary>
    public override bool isGrounded
    {
        get
        {
            return this.currentGroundData != null;
        }
    }

    /// <summary>
    /// The PlayerUtilities.GroundData for the ground the character is standing on.
    /// </summary>
    protected PlayerUtilities.GroundData currentGroundData { get; private set; }

    /// <summary>
    /// Hits on the player's own child colliders are always skipped so the cast cannot ground on
    /// itself.
    /// </summary>
    private bool GroundCheckSkip(RaycastHit hit)
    {
        if (hit.collider.transform.IsChildOf(this.transform))
        {
            return true;
        }
        // Once grounded, every other hit counts, so upward motion never drops an existing ground
        // contact.
        if (this.isGrounded)
        {
            return false;
        }
        // While airborne, ground is ignored if the player is moving up relative to the hit body,
        // which lets jumps leave the surface instead of snapping back.
        if (this.MovingUp(hit.rigidbody ? hit.rigidbody.velocity : Vector3.zero))
        {
            return true;
        }
        return false;
    }

    protected float defaultGroundCheckDistance
    {
        get
        {
            return this.isGrounded ? this.groundCheckDistanceGrounded : this.groundCheckDistanceFall;
        }
    }

    protected virtual void OnRefreshGroundTexture(Texture currentGroundTexture, Texture nextGroundTexture)
    {
    }

    /// <summary>
    /// Caches the sound per texture in soundGroundTexture and only repeats the dictionary lookup
    /// when the ground texture changes or no sound is cached yet.
    /// </summary>
    public SoundSet RefreshGroundStepSound()
    {
        if (textureSoundMappings == null || currentGroundData == null || currentGroundData.renderer == null)
        {
            return defaultStepSound;
        }

        if (soundGroundTexture != currentGroundTexture || currentStepSound == null)
        {
            soundGroundTexture = currentGroundTexture;
            // A null texture or a texture without a mapping falls back to the default step sound.
            if (!currentGroundTexture || !textureSoundMappings.TryGetValue(currentGroundTexture, out currentStepSound))
                currentStepSound = defaultStepSound;
        }
        return currentStepSound;
    }

    protected virtual void OnChangeGrounded(bool isGrounded)
    {

    }

    /// <summary>
    /// Parents the player to grounds that have a rigidbody, so it rides along with moving
    /// platforms, except bodies tagged "Kiste", and unparents it otherwise.
    /// </summary>
    protected void SetCurrentGround(PlayerUtilities.GroundData nextGroundData)
    {
        var wasUngrounded = this.currentGroundData == null;
        var isGrounded = nextGroundData != null;
        this.currentGroundData = nextGroundData;
        if (canTalk)
            PlayerInfo.canTalk = isGrounded;
        if (isGrounded && currentGroundData.rigidbody && currentGroundData.rigidbody.tag != "Kiste")
        {
            this._myTransform.SetParent(this.currentGroundData.transform);
        }
        else
        {
            this._myTransform.SetParent(null);
        }
        // The two flags are equal only when the grounded state flips: ungrounded becoming grounded
        // gives true equals true, grounded becoming ungrounded gives false equals false.
        if (wasUngrounded == isGrounded)
        {
            this.OnChangeGrounded(isGrounded);
        }
    }

    protected void RefreshGroundTexture()
    {
        var nextGroundTexture = PlayerUtilities.ComputeGroundTexture(this.currentGroundData);
        if (nextGroundTexture == this.currentGroundTexture)
        {
            return;
        }
        // The hook runs before the field is overwritten so overrides receive both the old and the
        // new texture.
        this.OnRefreshGroundTexture(this.currentGroundTexture, nextGroundTexture);
        this.currentGroundTexture = nextGroundTexture;
    }

    /// <summary>
    /// Casts down along the player's own up axis, applies the hit's options and callbacks, and
    /// derives the ground velocity that the player rests on.
    /// </summary>
    private void GroundCheck(
        Vector3 groundCheckStart,
        float groundCheckRadius,
        float groundCheckDistance,
        Utilities.Call swimJump,
        TextureCall enterGround)
    {
        var wasGrounded = this.currentGroundData != null;
        // Sampled before currentGroundOptions changes so it can be compared with the new ground
        // below.
        var canSink = this.canSink;
        var groundCheckResult = PlayerUtilities.GroundCheck(
            groundCheckRadius,
            groundCheckDistance - groundCheckRadius,
            groundCheckStart,
            -this.transform.up,
            this.collisionLayerMask,
            new PlayerUtilities.GroundCheckSkipper(this.GroundCheckSkip),
            this.textureSoundMappings != null);
        if (groundCheckResult == null)
        {
            this.SetCurrentGround(null);
            return;
        }
        this.currentGroundOptions = groundCheckResult.options;
        var nextSink = this.currentGroundOptions.type == GroundOptions.Type.Sink;
        // Visuals are refreshed only when the sink flag actually changes.
        if (nextSink != this.animationState.sink)
        {
            this.animationState.sink = nextSink;
            this.animationState.RefreshVisuals(this);
        }
        switch (this.currentGroundOptions.type)
        {
            // Damage ground triggers its event and damage but does not update currentGroundData,
            // so the earlier ground stays set.
            case GroundOptions.Type.Damage:
                this.onGroundDamage.Invoke();
                this.Damage(null, this.groundDamage);
                break;
            default:
                this.SetCurrentGround(groundCheckResult.data);
                if (wasGrounded)
                {
                    // Still grounded but moving from sink or swim ground to ground that cannot
                    // sink counts as jumping out of the water.
                    if (canSink && !this.canSink)
                    {
                        swimJump();
                    }
                }
                else
                {
                    enterGround(this.currentGroundTexture);
                }
                // Swim ground, and Sink ground for OnlySwim players, start a quarter-second sink
                // to the 0.5 halfway ratio.
                if (this.currentGroundOptions.type == GroundOptions.Type.Swim || (this.sinkType == SinkType.OnlySwim && this.currentGroundOptions.type == GroundOptions.Type.Sink))
                {
                    this.Sink(true, 0.25f);
                }
                break;
        }
        // Rest velocity is rebuilt from scratch on every successful check so movement from earlier
        // ground does not build up.
        this.internalRestVelocity = Vector3.zero;
        if (groundCheckResult.data.rigidbody == null)
        {
            this.groundVelocity = Vector3.zero;
        }
        else
        {
            // A point on a rotating body moves at angular velocity crossed with its offset from
            // the body's position, added to the body's linear velocity.
            var rotationalVelocity = Vector3.Cross(groundCheckResult.data.rigidbody.angularVelocity, this.transform.position - groundCheckResult.data.rigidbody.position);
            this.groundVelocity = groundCheckResult.data.rigidbody.velocity + rotationalVelocity;
        }
        // Ground marked to move adds the velocity computed from its movement points at the
        // player's position.
        if (this.currentGroundOptions.move && groundCheckResult.movementPoints != null)
        {
            this.internalRestVelocity += PointGroup.Make(groundCheckResult.movementPoints).ComputePointVelocity(this.transform.position);
        }
    }

    /// <summary>
    /// Changes sinkRatio by ground type only when grounded and no coroutine is running, but always
    /// rewrites the visual offset.
    /// </summary>
    protected void SinkUpdate(float customOffset = 0)
    {
        if (!this.isSinking && this.currentGroundData != null)
        {
            switch (this.currentGroundOptions.type)
            {
                case GroundOptions.Type.Swim:
                    break;
                case GroundOptions.Type.Sink:
                    // With sinkSpeed 1 a player starting at 0 reaches ratio 1 and is killed after
                    // one second of standing on this ground.
                    if (this.sinkType == SinkType.Always)
                    {
                        this.sinkRatio += Time.fixedDeltaTime * this.sinkSpeed;
                        if (this.sinkRatio >= 1)
                        {
                            this.Kill();
                        }
                    }
                    break;
                // Any other ground lowers the ratio at unsinkSpeed and clamps it at 0.
                default:
                    if (this.sinkRatio > 0)
                    {
                        this.sinkRatio -= Time.fixedDeltaTime * this.unsinkSpeed;
                        if (this.sinkRatio < 0)
                        {
                            this.sinkRatio = 0;
                        }
                    }
                    break;
            }
        }
        this.offsetTransform.localPosition = this.defaultOffset + this.sunkenOffset * (this.sinkRatio + customOffset);
    }

    /// <summary>
    /// Calls essential initialization for moving player. Call in Awake() for any child classes that inherit BaseMovingPlayer.
    /// </summary>
    protected void InitializeMovingPlayer()
    {
        // offsetTransform is abstract, so the subclass must already be able to return it when
        // Awake calls this.
        this.defaultOffset = this.offsetTransform.transform.localPosition;
        this.stabilizer = this.GetComponent<RotationStabilizer>();
        // Gives canSink, GroundSpeed and GroundSetup valid options before the first ground check
        // has found any ground.
        this.currentGroundOptions = PlayerInfo.settings.defaultGround;
		if (textureSounds)
        {
            this.textureSoundMappings = textureSounds.GenerateDict();
        }
	}

    /// <summary>
    /// A RotationStabilizer turns toward the axis over time; without one the rotation snaps at
    /// once, with the world-space delta applied before the current rotation.
    /// </summary>
    protected void SetUp(Vector3 axis)
    {
        if (stabilizer)
        {
            this.stabilizer.goalAxis = axis;
        }
        else
        {
            if (axis != this.transform.up)
            {
                transform.rotation = Quaternion.FromToRotation(this.transform.up, axis) * this.transform.rotation;
            }
        }
    }

    protected bool hover { get; set; }

    /// <summary>
    /// Sets up some essential, but now standardized, computations that a player need on every update. groundCheckStart, groundCheckRadius and groundCheckDistance are already set to some default values, but can be adjusted with the super variants of this function.
    /// </summary>
    /// <param name="skipGroundcheck">Whether or to skip the ground check. This does not skip all of the computations, just the ground check. User with caution.</param>
    protected void MovingPlayerGroundUpdates(bool skipGroundcheck = false)
    {
        // The empty delegates mean nothing special happens on leaving swim ground or on landing.
        DetachAndGroundCheck(center.position, 0.2f, defaultGroundCheckDistance, delegate { }, delegate { }, skipGroundcheck);
        SinkUpdate();
        GroundSetup();
    }

    /// <summary>
    /// This variant of MovingPlayerGroundUpdates() allows you to specify a custom ground check origin, radius and distance.
    /// </summary>
    /// <param name="groundCheckStart"></param>
    /// <param name="groundCheckRadius"></param>
    /// <param name="groundCheckDistance"></param>
    protected void MovingPlayerGroundUpdates(Vector3 groundCheckStart, float groundCheckRadius, float groundCheckDistance, bool skipGroundcheck = false)
    {
        DetachAndGroundCheck(groundCheckStart, groundCheckRadius, groundCheckDistance, delegate { }, delegate { }, skipGroundcheck);
        SinkUpdate();
        GroundSetup();
    }

    /// <summary>
    /// The most detailed, but flexible of the collection of ground movement methods. This method allows the most customization in terms of ground check routine.
    /// </summary>
    /// <param name="groundCheckStart">Starting position for ground check</param>
    /// <param name="groundCheckRadius">Radius of the ground check sphereceast</param>
    /// <param name="groundCheckDistance">Maximum distance of ground check</param>
    /// <param name="swimJump">An anction that gets called if the player jumps out of a swim ground </param>
    /// <param name="enterGround">An action that gets called if the player enters ground while not grounded before </param>
    protected void DetachAndGroundCheck(Vector3 groundCheckStart, float groundCheckRadius, float groundCheckDistance, Utilities.Call swimJump, TextureCall enterGround, bool skipGroundcheck = false)
    {
        // A pending detach wins over the ground check and is consumed, so it affects exactly one
        // update.
        if (this.detach)
        {
            this.detach = false;
            this.SetCurrentGround(null);
        }
        else if (!skipGroundcheck)
        {
            this.GroundCheck(groundCheckStart, groundCheckRadius, groundCheckDistance, swimJump, enterGround);
        }
    }

    /// <summary>
    /// Setup ground for the current game object based on player info.
    /// </summary>
    protected void GroundSetup(bool climbing = false)
    {
        // Reads ground state that the ground check has just set, so it belongs after
        // DetachAndGroundCheck and SinkUpdate.
        var wasGrounded = this.currentGroundData != null;
        this.body.grounded = wasGrounded;
        if (wasGrounded)
        {
            // On slopes steeper than 60 degrees the pull goes straight down instead of into the
            // surface unless climbing, so a 70 degree slope does not hold the player.
            var flatten = !climbing && Vector3.Angle(this.currentGroundData.normal, up) > 60;
            // The pull covers the measured gap to the ground, keeping the body pressed onto the
            // surface.
            var localGround = (flatten ? -up : -this.currentGroundData.normal) * this.currentGroundData.distance;
            this.body.Accelerate(localGround, null);
            if (this.gravity)
            {
                // Grip ground turns gravity off while standing on it; when gravity is false the
                // body's setting is left untouched.
                this.body.useGravity = !this.currentGroundOptions.grip;
            }
            if (!this.currentGroundData.wall)
            {
                // Magnet ground aligns the player with the surface normal, other ground with world
                // up; wall contacts leave orientation alone.
                this.SetUp(this.currentGroundOptions.magnet ? this.currentGroundData.normal : Vector3.up);
            }
        }
        else if (this.gravity)
        {
            // Airborne players fall unless hover is set.
            body.useGravity = !this.hover;
        }
    }

    /// <summary>
    /// Handles visuals and stand actions when a character lands, leaves or changes ground. Use MovingPlayerGroundActions after other velocity computations. Call in FixedUpdate.
    /// </summary>
    /// <param name="recentGroundData"></param>
    protected void MovingPlayerGroundActions(PlayerUtilities.GroundData recentGroundData)
    {
        var hasGroundData = this.currentGroundData != null;
        var hadGroundData = recentGroundData != null;

        // Landing clears the damage animation flag.
        if (hasGroundData && !hadGroundData)
        {	
            this.animationState.damage = false;
            this.animationState.RefreshVisuals(this);
        }

        // Stand actions fire when grounding changes or the ground object changes; exit actions on
        // the old ground always run before enter actions on the new one.
        if (!hasGroundData || !hadGroundData || this.currentGroundData.transform != recentGroundData.transform)
        {
            if (hadGroundData)
            {
                foreach (var action in recentGroundData.standActions)
                {
                    action.OnStandExit(this);
                }
            }
            if (hasGroundData)
            {
                foreach (var action in this.currentGroundData.standActions)
                {
                    action.OnStandEnter(this);
                }
            }
        }
        // On a landing the visuals can be refreshed twice in one call, once above and once here.
        if (hasGroundData != hadGroundData)
        {
            this.animationState.RefreshVisuals(this);
        }
    }

    /// <summary>
    /// Modify speed from the current ground options.
    /// </summary>
    /// <param name="speed"></param>
    /// <returns></returns>
    protected float GroundSpeed(float speed)
    {
        // A stunned player has zero speed regardless of ground.
        if (this.isStunned)
        {
            return 0;
        }
        if (speed != 0)
        {
            speed *= this.currentGroundOptions.speed;
            if (this.currentGroundOptions.type == GroundOptions.Type.Sink)
            {
                // Sink ground slows in proportion to depth: speed 4 with a ground speed of 0.5 and
                // sinkRatio 0.5 gives 1.
                speed *= 1 - sinkRatio;
            }
        }
        return speed;
    }
}
