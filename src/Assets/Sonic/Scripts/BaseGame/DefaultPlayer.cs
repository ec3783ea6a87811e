/*
 * Runs a player character on top of a Walker base by switching among shared, field-less movement
 * state objects: walk, fall, climb, fly, essence, stomp, sit and context. SetMovementType is the
 * only place the current state changes, and it runs the old state's StopMovement before the new
 * state's StartMovement. Input callbacks bound in OnEnable send jump and attack presses to the
 * current state. FixedUpdate runs ground and climb checks, the scan/apply camera blend, walking
 * with smoothed acceleration, and run stamina kept in Inventory.endurance. Update drives climb
 * effects, a throttled ground texture refresh and a timed charge cycle that decides whether
 * releasing attack starts a spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltEvents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

/// <summary>
/// Per-player state lives on this instance. The MovementType objects hold no fields and act only on
/// the player passed to them, so one instance of each can serve every player.
/// </summary>
public sealed class DefaultPlayer : Walker
{
    #region Player

    /// <summary>
    /// A state's StartMovement and StopMovement run only from SetMovementType when the state is
    /// entered or left. The other hooks are the state's answers to input and landing events, and do
    /// nothing unless overridden.
    /// </summary>
    private abstract class MovementType
    {
        public abstract void StartMovement(DefaultPlayer player);
        public abstract void StopMovement(DefaultPlayer player);

        /// <summary>
        /// Reached through the protected SetWalkMovement override. StompMovement replaces it to
        /// enter sit instead, and SitMovement replaces it with nothing so that landing cannot end a
        /// sit early.
        /// </summary>
        public virtual void SetWalkMovement(DefaultPlayer player)
        {
            player.SetMovementType(movements.walk);
        }

        public virtual void OnJumpStart(DefaultPlayer player)
        {
        }

        public virtual void OnAttackStart(DefaultPlayer player)
        {
        }

        public virtual void OnAttackEnd(DefaultPlayer player)
        {
        }
    }

    private sealed class WalkMovement : MovementType
    {
        public sealed override void StartMovement(DefaultPlayer player)
        {
            // flyTime is zeroed only here, on entering walk. Flying again before walk has been
            // entered picks up the earlier flyTime in UpdateWalker instead of starting the rise
            // over.
            player.flyTime = 0;
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
        }

        public sealed override void OnJumpStart(DefaultPlayer player)
        {
            // Sink ground blocks jumping while walking.
            if (player.currentGroundOptions.type != GroundOptions.Type.Sink)
                player.Jump(player.jumpHeight);
        }

        public sealed override void OnAttackStart(DefaultPlayer player)
        {
            // The press starts a punch, or queues one more if an attack is running. The ball is
            // shot only when a BallShooter component is present.
            player.StartPunchAttack();
            var ballShooter = player.GetComponent<BallShooter>();
            if (ballShooter)
                ballShooter.ShootBall();
        }

        public sealed override void OnAttackEnd(DefaultPlayer player)
        {
            // On release a spin starts only when the charge cycle is Charged or Discharging.
            // Otherwise StartSpinAttack just resets the charge.
            player.StartSpinAttack();
            var ballShooter = player.GetComponent<BallShooter>();
            if (ballShooter)
                ballShooter.ShootBall();
        }
    }

    private sealed class FallMovement : MovementType
    {
        public sealed override void StartMovement(DefaultPlayer player)
        {
            // Entering fall drops the link to the current ground.
            player.Detach();
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
            // Clears the climb block that ClimbMovement.StopMovement sets, so ClimbCheck runs
            // again only after a fall has ended.
            player.disallowClimb = false;
        }

        public sealed override void OnJumpStart(DefaultPlayer player)
        {
            // Jumping in mid-air starts flight only if every check passes: no attack running, not
            // swimming, a cursor exists, the cursor is not hidden, and stamina is not exhausted.
            if (player.attacking != null)
                return;
            if (player.body.swimming)
                return;
            if (!player.cursor)
                return;
            if (PlayerInfo.cursorHidden)
                return;
            if (player.runRecover)
                return;
            player.SetMovementType(movements.fly);
        }

        public sealed override void OnAttackStart(DefaultPlayer player)
        {
            player.StartPunchAttack();
            var ballShooter = player.GetComponent<BallShooter>();
            if (ballShooter)
                ballShooter.ShootBall();
        }

        public sealed override void OnAttackEnd(DefaultPlayer player)
        {
            player.StartSpinAttack();
            var ballShooter = player.GetComponent<BallShooter>();
            if (ballShooter)
                ballShooter.ShootBall();
        }
    }

    private sealed class ClimbMovement : MovementType
    {
        public sealed override void StartMovement(DefaultPlayer player)
        {
            // Climbing cancels any attack and any scan/apply view, then turns the body to face
            // into the wall, against its surface normal.
            player.StopAttack();
            player.SetViewMode(false);
            player.transform.forward = -player.currentGroundData.normal;
            player.visuals.OnStartClimbing(player.currentGroundData.normal);
            player.animationState.climb = true;
            player.animationState.RefreshVisuals(player);
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
            player.visuals.OnStopClimbing();
            player.animationState.climb = false;
            player.animationState.RefreshVisuals(player);
            // Blocks ClimbCheck in FixedUpdate so the player does not at once re-grab the wall it
            // just left. The block lasts until FallMovement.StopMovement clears it.
            player.disallowClimb = true;
        }

        public sealed override void OnJumpStart(DefaultPlayer player)
        {
            player.Jump(player.climbJumpHeight);
        }

        public sealed override void OnAttackStart(DefaultPlayer player)
        {
            // Attack lets go of the wall. Walk is entered, and UpdateWalker moves on to fall in
            // the same step if there is no ground.
            player.SetMovementType(movements.walk);
        }
    }

    private sealed class FlyMovement : MovementType
    {
        public sealed override void StartMovement(DefaultPlayer player)
        {
            // Flight hovers, hides the cursor and turns running off. UpdateWalker then drives the
            // climb-and-sink speed profile while this state is current.
            player.hover = true;
            player.animationState.fly = true;
            player.animationState.RefreshVisuals(player);
            player.cursor.gameObject.SetActive(false);
            player.onFlyStart.Invoke();
            player.allowRun = false;
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
            player.hover = false;
            player.animationState.fly = false;
            player.animationState.RefreshVisuals(player);
            // The cursor comes back just above the body center when flight ends.
            player.cursor.transform.position = player.center.position + 0.6f * Vector3.up;
            player.cursor.gameObject.SetActive(true);
            player.onFlyStop.Invoke();
            player.allowRun = true;
        }
    }

    private sealed class EssenceMovement : MovementType
    {
        public sealed override void StartMovement(DefaultPlayer player)
        {
            // Running is off for the whole essence state.
            player.allowRun = false;
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
            player.allowRun = true;
        }
    }

    private sealed class StompMovement : MovementType
    {
        public sealed override void StartMovement(DefaultPlayer player)
        {
            player.onStompStart.Invoke();
            // This timer ends the stomp after stopDuration if no landing comes first. It is kept
            // in finishingStomp so that a landing or BreakStomp can cancel it.
            player.finishingStomp = Utilities.InvokeDelayed(player,
                () => { player.SetMovementType(movements.walk); player.body.mightSwim = true; }, player.stompSettings.stopDuration);
            player.animationState.stomp = true;
            player.animationState.RefreshVisuals(player);
            // Hover is set during the stomp, and OnStompStart sets the body velocity itself.
            player.hover = true;
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
            player.hover = false;
            player.body.mightSwim = false;
            player.animationState.stomp = false;
            player.animationState.RefreshVisuals(player);
        }

        /// <summary>
        /// A landing during a stomp becomes a sit. The pending stomp timer is replaced by one that
        /// returns to walk after sitDuration, and both stomp hitboxes stay on until
        /// SitMovement.StopMovement turns them off.
        /// </summary>
        public sealed override void SetWalkMovement(DefaultPlayer player)
        {
            player.SetMovementType(movements.sit);
            player.StopCoroutine(player.finishingStomp);
            player.finishingStomp = Utilities.InvokeDelayed(player, () => { player.SetMovementType(movements.walk); },
                player.stompSettings.sitDuration);
            player.stompAttackerRange.enabled = true;
            player.stompAttackerGround.enabled = true;
            var data = PlayerInfo.GetPlayer(player);
            if (data != null)
            {
                // The camera shakes for the same sitDuration that the sit lasts.
                data.cameraController.ShakeCamera(player.stompSettings.shake, player.stompSettings.sitDuration, true,
                    true, true, 0.3f);
            }
        }
    }

    private sealed class SitMovement : MovementType
    {
        public sealed override void StartMovement(DefaultPlayer player)
        {
            player.animationState.sit = true;
            player.animationState.RefreshVisuals(player);
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
            // Leaving sit turns off every attacker hitbox, including any the stomp landing
            // enabled.
            player.punchAttacker.enabled = false;
            player.spinAttacker.enabled = false;
            player.stompAttackerRange.enabled = false;
            player.stompAttackerGround.enabled = false;
            player.animationState.sit = false;
            player.animationState.RefreshVisuals(player);
            player.body.mightSwim = true;
        }

        /// <summary>
        /// Empty on purpose: further landings while sitting change nothing, so only the
        /// finishingStomp timer or BreakStomp ends a sit.
        /// </summary>
        public sealed override void SetWalkMovement(DefaultPlayer player)
        {
        }
    }

    private sealed class ContextMovement : MovementType
    {
        /// <summary>
        /// Context has no enter or exit work. It keeps the walk jump but ignores attacks, and
        /// OnMoveStart leaves it for walk once movement input arrives on the ground.
        /// </summary>
        public sealed override void StartMovement(DefaultPlayer player)
        {
        }

        public sealed override void StopMovement(DefaultPlayer player)
        {
        }

        public sealed override void OnJumpStart(DefaultPlayer player)
        {
            if (player.currentGroundOptions.type != GroundOptions.Type.Sink)
                player.Jump(player.jumpHeight);
        }
    }

    /// <summary>
    /// Holds the single shared instance of each state. Code throughout tests the current state by
    /// ReferenceEquals against these fields.
    /// </summary>
    private struct Movements
    {
        public WalkMovement walk;
        public FallMovement fall;
        public ClimbMovement climb;
        public FlyMovement fly;
        public EssenceMovement essence;
        public StompMovement stomp;
        public SitMovement sit;
        public ContextMovement context;
    }

    private static readonly Movements movements = new Movements
    {
        walk = new WalkMovement(),
        fall = new FallMovement(),
        climb = new ClimbMovement(),
        fly = new FlyMovement(),
        essence = new EssenceMovement(),
        stomp = new StompMovement(),
        sit = new SitMovement(),
        context = new ContextMovement()
    };

    /// <summary>
    /// Stamina is stored in Inventory.endurance. Walk keeps it between -maxPower and 1, where 1 is
    /// full and -maxPower means exhausted.
    /// </summary>
    private float runPower
    {
        get { return Inventory.endurance; }
        set { Inventory.endurance = value; }
    }

    /// <summary>
    /// Assigned only inside SetMovementType, which keeps every switch paired with its Stop and
    /// Start hooks.
    /// </summary>
    private MovementType movementType { get; set; } = movements.walk;

    [Header("Objects")] [SerializeField] private Attacker punchAttacker;
    [SerializeField] private Attacker spinAttacker;
    [SerializeField] private Attacker stompAttackerRange;
    [SerializeField] private Attacker stompAttackerGround;


    [SerializeField] private UltEvent onFlyStart;
    [SerializeField] private UltEvent onFlyStop;
    [SerializeField] private UltEvent onPunchAttack;
    [SerializeField] private UltEvent onPunchLeft;
    [SerializeField] private UltEvent onPunchRight;
    [SerializeField] private UltEvent onPunchHit;
    [SerializeField] private UltEvent onSpinAttack;

    [SerializeField] private UltEvent onCharge;
    [SerializeField] private UltEvent onCharged;
    [SerializeField] private UltEvent onDischarge;
    [SerializeField] private UltEvent onDischarged;
    [SerializeField] private UltEvent onStopCharge;

    [SerializeField] private UltEvent onStompStart;

    /// <summary>
    /// Invoked from Walk as running starts, stops, runs out of stamina and refills.
    /// </summary>
    [SerializeField] private RunEvents runEvents;

    [Serializable]
    private struct RunEvents
    {
        public UltEvent startRun;
        public UltEvent stopRun;
        public UltEvent exhausted;
        public UltEvent recovered;
    }

    [SerializeField] private GameObject attackRangeVisual;

    [Header("Movement")]
    [SerializeField]
    private float runDuration = 4;

    [SerializeField] private float flyDuration = 8;
    [SerializeField] private float runRecoverDuration = 4;
    [SerializeField] private float runRecoverDelay = 0.5f;

    /// <summary>
    /// Fixed time of the last stamina drain. Refilling waits until runRecoverDelay has passed after
    /// it.
    /// </summary>
    private float runTime;

    [Header("Ground")]
    [SerializeField]
    private Utilities.TextureMapping<GroundEvents>[] textureEventMappings;

    /// <summary>
    /// Built from textureEventMappings in InitWalker, then read when the ground texture changes and
    /// on landing.
    /// </summary>
    private Dictionary<Texture, GroundEvents> mappedTextureEvents;

    [Serializable]
    private struct GroundEvents
    {
        public UltEvent onEnter;
        public UltEvent onLeave;
        public UltEvent onLand;
    }

    /// <summary>
    /// Lets startRun fire once per refill. It is cleared when a run starts and set again as soon as
    /// stamina begins to recover.
    /// </summary>
    private bool runFill = true;
    private float flyTime;

    /// <summary>
    /// Flight rises for upDuration, eases from upVelocity to -downVelocity over hoverDuration, then
    /// sinks at downVelocity.
    /// </summary>
    [SerializeField] private FlySettings flySettings = new FlySettings
    {
        upDuration = 0.4f,
        hoverDuration = 0.4f,
        upVelocity = 2,
        downVelocity = 2
    };

    [Serializable]
    private struct FlySettings
    {
        public float upDuration;
        public float hoverDuration;

        public float upVelocity;
        public float downVelocity;
    }

    /// <summary>
    /// stopDuration has no value in this initializer, so it stays 0 unless it is set on the
    /// serialized object.
    /// </summary>
    [SerializeField] private StompSettings stompSettings = new StompSettings
    {
        raiseDuration = 0.25f,
        sitDuration = 0.5f,
        upVelocity = 4,
        downVelocity = 12,
        shake = 0.05f
    };

    [Serializable]
    private struct StompSettings
    {
        public float raiseDuration;
        public float stopDuration;
        public float sitDuration;

        public float upVelocity;
        public float downVelocity;

        public float shake;

        public GameObject stompParticles;
    }

    /// <summary>
    /// While true, FixedUpdate skips ClimbCheck.
    /// </summary>
    private bool disallowClimb;

    [SerializeField] private GameObject attackBall;
    /// <summary>
    /// These vectors are handed to Jump to push the player off the wall, over its top, or away when
    /// the wall is gone.
    /// </summary>
    [SerializeField] private Vector3 climbJumpHeight = new Vector3(0, 1, -2);
    [SerializeField] private Vector3 climbEndJumpHeight = new Vector3(0, 1, 2);
    [SerializeField] private Vector3 climbFallForce = new Vector3(0, 0, -4);

    [SerializeField] private Vector3 throwForce = new Vector3(0, 1, 1);

    /// <summary>
    /// A non-null value tells BreakStomp that the stomp's rise or fall is under way. finishingStomp
    /// plays the same role for the timer that ends a stomp or sit.
    /// </summary>
    private Coroutine preparingStomp;
    private Coroutine finishingStomp;

    [SerializeField] private float climbOffset = 1;
    [SerializeField] private float refreshGroundDelay = 0.1f;
    [SerializeField] private float swimSpeedFactor = 0.5f;
    [SerializeField] private float climbSpeed = 0.5f;

    /// <summary>
    /// Takes the place of robustness while an attack runs. FinishAttack restores defaultRobustness.
    /// </summary>
    [SerializeField, Range(-2, 2)] private sbyte attackRobustness = 1;

    /// <summary>
    /// Climb distance built up since the last climb sound event. Every climbOffset units fires one
    /// event.
    /// </summary>
    private float currentClimbOffset;


    [SerializeField] private UltEvent onClimbDefault;
    [SerializeField] private UltEvent onClimbLadder;

    [SerializeField] private float punchAttackDuration = 0.25f;
    [SerializeField] private float spinAttackDuration = 2;
    [SerializeField] private float chargeDuration = 0.5f;
    [SerializeField] private float chargedStayDuration = 2;
    [SerializeField] private float dischargeDuration = 1;
    [SerializeField] private float dischargeBlinkDuration = 0.1f;

    private float lastRefreshGroundTime;
    /// <summary>
    /// Smoothed ground velocity carried between fixed steps, so speed can only rise at the
    /// acceleration rate.
    /// </summary>
    private Vector3 currentMovement;
    private bool wasRunActive;
    private sbyte defaultRobustness;
    [SerializeField] private float acceleration = 2;

    /// <summary>
    /// Set by a punch press during a running punch, which then chains one more punch.
    /// </summary>
    private bool nextAttack;

    /// <summary>
    /// Update moves the cycle Charging, Charged, Discharging, Blink, back to Uncharged, timing each
    /// stage from chargeTime.
    /// </summary>
    private enum ChargeState
    {
        Uncharged,
        Charging,
        Charged,
        Discharging,
        Blink
    }

    private ChargeState chargeState;
    private bool shouldCharge;
    private float chargeTime;
    /// <summary>
    /// The running punch or spin coroutine. While it is non-null, scan/apply, flight, movement
    /// restarts and new spins are held off.
    /// </summary>
    private Coroutine attacking;

    [Serializable]
    private struct EssenceEvents
    {
        public UltEvent onHit;
        public UltEvent onThrow;
        public UltEvent onAbsorb;
        public UltEvent onApplyStart;
        public UltEvent onScanStart;
        public UltEvent onApplyStop;
        public UltEvent onScanStop;
    }

    [SerializeField] private EssenceEvents essenceEvents;

    [SerializeField] private PlayerViewSettings viewCameraSettings;

    protected sealed override void InitWalker()
    {
        // Keeps the starting robustness so that attacks can change it and FinishAttack can put it
        // back.
        defaultRobustness = this.robustness;
        mappedTextureEvents = Utilities.GenerateDict(textureEventMappings);
    }

    /// <summary>
    /// Fires the leave event of the old texture before the enter event of the new one. A null
    /// texture, or one with no mapping, is skipped.
    /// </summary>
    protected override void OnRefreshGroundTexture(Texture currentGroundTexture, Texture nextGroundTexture)
    {
        GroundEvents groundEvents;
        if (currentGroundTexture && mappedTextureEvents.TryGetValue(currentGroundTexture, out groundEvents))
            groundEvents.onLeave.Invoke();
        if (nextGroundTexture && mappedTextureEvents.TryGetValue(nextGroundTexture, out groundEvents))
            groundEvents.onEnter.Invoke();
    }

    protected sealed override void StartMovement()
    {
        movementType.StartMovement(this);
    }

    protected sealed override void StopMovement()
    {
        movementType.StopMovement(this);
    }

    protected sealed override void SetWalkMovement()
    {
        movementType.SetWalkMovement(this);
    }

    public override void JumpLanding(Texture currentGroundTexture)
    {
        // Water landings get only the water event. Other landings spawn stomp particles if the
        // landing ends a stomp, and jump smoke otherwise.
        if (currentGroundOptions.type == GroundOptions.Type.Swim)
        {
            onLandWater.Invoke();
        }
        else
        {
            if (ReferenceEquals(movementType, movements.stomp))
                Pool.Spawn(stompSettings.stompParticles, _myTransform.position, Quaternion.identity);
            else
                Pool.Spawn(jumpLandingSmoke, _myTransform.position + landingSmokeCorrection,
                    Quaternion.Euler(landingSmokeRotation));
            onLand.Invoke();
        }

        // The texture landing event fires after the surface events, whatever kind of landing it
        // was.
        GroundEvents groundEvents;
        if (currentGroundTexture && mappedTextureEvents.TryGetValue(currentGroundTexture, out groundEvents))
            groundEvents.onLand.Invoke();
    }

    protected sealed override void SetFallMovement()
    {
        SetMovementType(movements.fall);
    }

    protected sealed override void SetContextMovement()
    {
        SetMovementType(movements.context);
    }

    /// <summary>
    /// Does nothing when the state is unchanged. The protected StartMovement and StopMovement send
    /// each call to whatever movementType holds, so StopMovement must run before the assignment and
    /// StartMovement after it.
    /// </summary>
    private void SetMovementType(MovementType newMovementType)
    {
        if (ReferenceEquals(movementType, newMovementType))
            return;
        StopMovement();
        movementType = newMovementType;
        StartMovement();
    }

    /// <summary>
    /// Own colliders are ignored. While falling, a hit is also ignored when Moving(up, …) holds for
    /// the hit body's velocity, or for zero if there is no rigidbody.
    /// </summary>
    private bool ClimbCheckSkip(RaycastHit hit)
    {
        if (hit.collider.transform.IsChildOf(_myTransform))
            return true;
        if (ReferenceEquals(movementType, movements.fall) &&
            Moving(up, hit.rigidbody == null ? Vector3.zero : hit.rigidbody.velocity))
            return true;
        return false;
    }

    /// <summary>
    /// The rays start half a unit behind center, so a checkDistance of 1.5 reaches one unit ahead.
    /// Only the nearest hit that is not skipped counts, and the result is null unless its Ground
    /// reports Climb at center. outputGround is set even when null is returned.
    /// </summary>
    private static PlayerUtilities.GroundCheckResult ClimbCheck(Vector3 center, Vector3 forward, Vector3 up,
        float checkDistance,
        MovementType movementType, Transform lastGround, int collisionLayerMask,
        PlayerUtilities.GroundCheckSkipper skipper, out Ground outputGround, bool hasTextureSounds)
    {
        var minDistance = 0f;
        RaycastHit? res = null;
        Ground ground = null;
        foreach (var raycast in
            Physics.RaycastAll(center - forward * 0.5f, forward, checkDistance, collisionLayerMask,
                QueryTriggerInteraction.Ignore))
        {
            // Takes the first usable hit, then any closer one.
            if ((!res.HasValue || raycast.distance < minDistance) && !skipper(raycast))
            {
                ground = raycast.transform.gameObject.GetComponent<Ground>();
                minDistance = raycast.distance;
                res = raycast;
            }
        }

        outputGround = ground;
        if (!(ground && ground.GetOptions(center).type == GroundOptions.Type.Climb))
            return null;
        var hit = res.Value;
        var data = new PlayerUtilities.GroundData(hit, true, hasTextureSounds);
        var groundOptions = ground ? ground.GetOptions(hit.point) : PlayerInfo.settings.defaultGround;
        var movementPoints = ground ? ground.movementPoints : null;
        return new PlayerUtilities.GroundCheckResult {data = data, options = groundOptions, movementPoints = movementPoints};
    }

    /// <summary>
    /// Chooses each fixed step whether to grab a wall, stay on it, or let go. groundData is the
    /// ground from before this step's ground check.
    /// </summary>
    private void ClimbCheck(float horizontal, float vertical, PlayerUtilities.GroundData groundData)
    {
        Ground outputGround = null;
        var result = ClimbCheck(center.position, _myTransform.forward, up, 1.5f, movementType,
            currentGroundData == null ? null : currentGroundData.transform,
            collisionLayerMask, ClimbCheckSkip, out outputGround, false);
        // A fall that is still moving upward never grabs a wall.
        if (ReferenceEquals(movementType, movements.fall) && MovingUp())
            return;
        if (result != null)
        {
            // Pushing down (vertical below -0.5) at a climbable wall while not already on climb
            // ground stays on foot.
            if (currentGroundOptions.type != GroundOptions.Type.Climb && vertical < -0.5f)
            {
                SetMovementType(movements.walk);
                return;
            }

            // On a wall without magnet, when up is tilted more than 30 degrees from world up, the
            // player jumps off over the top.
            if (!result.options.magnet && Vector3.Angle(Vector3.up, up) > 30)
            {
                Jump(climbEndJumpHeight);
                return;
            }

            SetCurrentGround(result.data);
            currentGroundOptions = result.options;
            // The player inherits the wall's rigidbody velocity, plus the velocity of its movement
            // points when the options allow moving.
            internalRestVelocity = result.data.rigidbody ? result.data.rigidbody.velocity : Vector3.zero;
            if (currentGroundOptions.move && outputGround.movementPoints != null)
                internalRestVelocity +=
                    PointGroup.Make(outputGround.movementPoints).ComputePointVelocity(_myTransform.position);
            if (!ReferenceEquals(movementType, movements.climb))
            {
                // Snaps to the wall on grabbing. A hit at distance 2.0 moves the body 0.75 against
                // the normal, leaving the cast distance at 1.25, which is 0.75 from the wall since
                // the ray starts 0.5 behind center.
                _myTransform.position -=
                    result.data.normal * (result.data.distance - 1.25f);
                SetMovementType(movements.climb);
            }
        }
        else if (ReferenceEquals(movementType, movements.climb))
        {
            // With no Ground ahead and the stick pushed straight up (|horizontal| < 0.2, vertical
            // > 0.5), the player climbs over the top.
            if (!outputGround && Mathf.Abs(horizontal) < 0.2f && vertical > 0.5f)
            {
                Jump(climbEndJumpHeight);
            }
            else if (groundData != null && outputGround && groundData.transform == outputGround.transform)
            {
                // The wall in front is the ground from before this step but is no longer
                // climbable, so the player drops away from it.
                Jump(climbFallForce);
            }
            else if (groundData == null)
            {
                Jump(climbFallForce);
            }
            else
            {
                // Otherwise the velocity is halved and the body is stepped back one fixed step.
                body.Accelerate(-body.velocity / 2);
                _myTransform.position -= body.velocity * Time.fixedDeltaTime;
            }
        }
    }

    /// <summary>
    /// Holds the apply animation for Utilities.yieldSecond. OnJumpStart and Walk read
    /// animationState.apply to block jumping and movement in that time.
    /// </summary>
    private IEnumerator ApplyingEssence()
    {
        animationState.apply = true;
        animationState.RefreshVisuals(this);
        yield return Utilities.yieldSecond;
        animationState.apply = false;
        animationState.RefreshVisuals(this);
    }

    public sealed override bool canEnter => true;

    public sealed override void ApplyEssence()
    {
        StartCoroutine(ApplyingEssence());
    }

    public sealed override void InterruptApplyEssence()
    {
        cursor.transform.position = center.position + up * 0.6f;
    }

    /// <summary>
    /// A positive viewRatio makes floatRatio = viewRatio * 0.6, so full scan (1) gives 0.6, which
    /// FixedUpdate passes negated to SinkUpdate. Once it falls back to 0 from above, scan ends and
    /// the player either starts apply visuals or returns to walk.
    /// </summary>
    private void OnViewRatioChanged(float viewRatio)
    {
        const float zeroViewDetachSpeed = 0.6f;
        var was = floatRatio > 0;
        if (viewRatio > 0)
            floatRatio = viewRatio * zeroViewDetachSpeed;
        else
        {
            floatRatio = 0;
            if (was)
            {
                StopEssenceMode(false);
                if (applyMode)
                    StartEssenceMode(true);
                else
                    SetMovementType(movements.walk);
            }
        }
    }

    protected sealed override float groundCheckDistance
    {
        get
        {
            // While climbing, the ground check reaches only 0.5.
            if (ReferenceEquals(movementType, movements.climb))
                return 0.5f;
            return base.groundCheckDistance;
        }
    }

    private void OnStartSwimming()
    {
        // Entering water ends flight.
        if (ReferenceEquals(movementType, movements.fly))
            SetMovementType(movements.walk);

        animationState.swim = true;
        animationState.RefreshVisuals(this);
    }

    private void OnEndSwimming()
    {
        animationState.swim = false;
        animationState.RefreshVisuals(this);
    }

    private void OnEnable()
    {
        // Binds input to this player while it is enabled. OnDisable clears every binding.
        SwitchJumpAction(OnJumpStart, OnJumpEnd);
        SwitchAttackAction(OnAttackStart, OnAttackEnd);
        SwitchThrowAction(OnThrowStart, OnThrowEnd);
        SwitchSpecialAction(OnStompStart, null);
        SwitchMoveChangedAction(OnMoveStart, OnMoveEnd);
        body.onStartSwimming = OnStartSwimming;
        body.onEndSwimming = OnEndSwimming;
        // Set true on enable and false on disable.
        invulnerable = true;
    }

    private void OnDisable()
    {
        SwitchJumpAction(null, null);
        SwitchAttackAction(null, null);
        SwitchThrowAction(null, null);
        SwitchSpecialAction(null, null);
        SwitchMoveChangedAction(null, null);
        body.onStartSwimming = null;
        body.onEndSwimming = null;
        running = false;
        runRecover = false;
        // Disabling refills stamina. With stamina 11 maxPower is (11-1)/10 = 1, and with stamina 1
        // it is 0.
        runPower = 1;
        var maxPower = (Savegame.self.outfitInfos[(int) Savegame.self.currentOutfit].stamina - 1) / 10f;
        Inventory.RefreshEndurance(runRecover, maxPower);
        StopAttack();
        floatRatio = 0;
        offsetTransform.localPosition = defaultOffset;
        SetViewMode(false);
        BreakStomp();
        // Every temporary mode is torn down before the state falls back to fall with zero
        // velocity.
        SetMovementType(movements.fall);
        body.velocity = Vector3.zero;
        invulnerable = false;
        animationState.apply = false;
    }

    private void OnThrowStart()
    {
        var data = PlayerInfo.GetPlayer(this);
        // Auto-targeting on the crosshair is on only while throw is held.
        if (data != null && data.crossHair)
            data.crossHair.AddTargetsAutomatically(true);
    }

    private void OnThrowEnd()
    {
        var data = PlayerInfo.GetPlayer(this);
        if (data != null && data.crossHair)
            data.crossHair.AddTargetsAutomatically(false);
    }

    public sealed override void OnBlock()
    {
        StopAttack();
    }

    /// <summary>
    /// A jump is ignored during the damage or apply animation. Otherwise the current state decides
    /// what the jump does.
    /// </summary>
    private void OnJumpStart()
    {
        if (animationState.damage)
            return;
        if (animationState.apply)
            return;
        movementType.OnJumpStart(this);
    }

    /// <summary>
    /// Releasing jump ends flight at once.
    /// </summary>
    private void OnJumpEnd()
    {
        if (ReferenceEquals(movementType, movements.fly))
            SetMovementType(movements.fall);
    }

    public sealed override bool cameraFollowDirect =>
        isGrounded || ReferenceEquals(movementType, movements.stomp);

    /// <summary>
    /// Scan starts only when the player is grounded, not attacking, not climbing, and the charge
    /// cycle is idle. The current apply flag is passed on unchanged.
    /// </summary>
    public override void SetScanMode(bool on)
    {
        if (PlayerInfo.blockScanAndApplyCamera)
            return;
        if (!isGrounded)
            return;
        if (attacking != null)
            return;
        if (ReferenceEquals(movementType, movements.climb))
            return;
        if (chargeState != ChargeState.Uncharged)
            return;
        SwitchViewMode(on, applyMode);
    }

    public override void SetApplyMode(bool on)
    {
        if (PlayerInfo.blockScanAndApplyCamera)
            return;
        if (!isGrounded)
            return;
        if (attacking != null)
            return;
        if (ReferenceEquals(movementType, movements.climb))
            return;
        if (chargeState != ChargeState.Uncharged)
            return;
        SwitchViewMode(scanMode, on);
    }

    private void OnStompStart()
    {
        // A stomp starts only in the air, out of water, and when no stomp or sit is already
        // running.
        if (isGrounded)
            return;
        if (body.swimming)
            return;
        if (ReferenceEquals(movementType, movements.stomp))
            return;
        if (ReferenceEquals(movementType, movements.sit))
            return;
        SetMovementType(movements.stomp);
        // The argument is the difference between the target velocity (restVelocity plus upVelocity
        // upward) and the current velocity. After raiseDuration the second call aims at a straight
        // downVelocity. With the defaults the player rises at 4 for 0.25 s, then falls at 12.
        body.Accelerate(restVelocity - body.velocity + Vector3.up * stompSettings.upVelocity);
        body.mightSwim = false;
        // Swimming stays off until the stomp ends, so the dive is not caught by water.
        preparingStomp = Utilities.InvokeDelayed(this,
            () => { body.Accelerate(-body.velocity + Vector3.down * stompSettings.downVelocity); },
            stompSettings.raiseDuration);
    }

    /// <summary>
    /// Shows a hidden cursor again at the visuals' spawn point and clears its target. Nothing
    /// happens if it is already visible or cursors are hidden globally.
    /// </summary>
    public void RefreshThrowPosition()
    {
        if (!cursor)
            return;
        if (cursor.gameObject.activeSelf)
            return;
        if (PlayerInfo.cursorHidden)
            return;
        cursor.gameObject.SetActive(true);
        cursor.transform.position = visuals.CursorSpawnPosition();
        cursor.Untarget();
    }

    private void OnMoveStart()
    {
        // Only a grounded player that is not attacking reacts. Context gives way to walk, and walk
        // is restarted.
        if (attacking != null)
            return;
        if (!isGrounded)
            return;
        if (ReferenceEquals(movementType, movements.context))
            SetMovementType(movements.walk);
        if (ReferenceEquals(movementType, movements.walk) && enabled)
        {
            RefreshThrowPosition();
            StartMovement();
        }
    }

    public void OnStartSwim()
    {
        if (ReferenceEquals(movementType, movements.fly))
            SetMovementType(movements.walk);
    }

    private void OnMoveEnd()
    {
        if (attacking != null)
            return;
        if (!isGrounded)
            return;
        if (!ReferenceEquals(movementType, movements.walk))
            return;
        if (!enabled)
            return;
        RefreshThrowPosition();
        StartMovement();
    }

    protected sealed override bool shadowCheckActive =>
        !ReferenceEquals(movementType, movements.climb);

    public override void SetBlink(bool blink)
    {
        visuals.SetBlink(blink);
    }

    /// <summary>
    /// Plays two context animation stages and blocks PlayerInfo for 1 s in all. FixedUpdate starts
    /// it once shouldPeace is set and the player is grounded, and resettingPeace stops it from
    /// starting twice.
    /// </summary>
    private IEnumerator ResettingPeace()
    {
        ContextAnimation(1);
        resettingPeace = true;
        PlayerInfo.blocked = true;
        yield return new WaitForSeconds(0.25f);
        ContextAnimation(2);
        yield return new WaitForSeconds(0.75f);
        PlayerInfo.blocked = false;
        shouldPeace = false;
        resettingPeace = false;
    }

    private void Update()
    {
        base.Update();
        // Update does nothing else during the peace reset.
        if (resettingPeace)
            return;
        if (animationState.climb)
        {
            // Max over one element is just that value. With x = 0.5, y = 1 and climbSpeed 0.5,
            // speed is 0.75.
            var speed = Mathf.Max(new[]
            {
                Mathf.Abs(relativeMovement.x) + Mathf.Abs(relativeMovement.y)
            }) * climbSpeed;
            visuals.UpdateClimbEffects(speed);
            currentClimbOffset += speed * Time.deltaTime;
            if (currentClimbOffset >= climbOffset)
            {
                (currentGroundOptions.groundType == GroundOptions.GroundType.Ladder ? onClimbLadder : onClimbDefault)
                    .Invoke();
                // The remainder is kept, so fast climbing loses no distance between sound events.
                currentClimbOffset -= climbOffset;
            }
        }

        // The ground texture is checked at most once per refreshGroundDelay.
        if (Time.time - lastRefreshGroundTime >= refreshGroundDelay)
        {
            RefreshGroundTexture();
            lastRefreshGroundTime = Time.time;
        }

        // With the defaults the cycle runs Charging 0–0.5 s, Charged until 2.5 s, Discharging
        // until 3.4 s (the last 0.1 s is left for blink), Blink until 3.5 s, then Uncharged.
        switch (chargeState)
        {
            case ChargeState.Charging:
            {
                var ratio = (Time.time - chargeTime) / chargeDuration;
                if (ratio < 1)
                    visuals.SetCharge(ratio);
                else
                {
                    visuals.SetCharge(1);
                    chargeState = ChargeState.Charged;
                    onCharged.Invoke();
                }

                break;
            }
            case ChargeState.Charged:
            {
                var ratio = (Time.time - chargeTime - chargeDuration) / chargedStayDuration;
                if (ratio < 1)
                {
                }
                else
                {
                    chargeState = ChargeState.Discharging;
                    onDischarge.Invoke();
                }

                break;
            }
            case ChargeState.Discharging:
            {
                var ratio = (Time.time - chargeTime - chargeDuration - chargedStayDuration) / dischargeDuration;
                if (ratio < 1 - dischargeBlinkDuration / dischargeDuration)
                {
                    // The charge display eases down as the discharge goes on: 1.0 at ratio 0, 0.55
                    // at ratio 0.5, about 0.25 at ratio 0.9.
                    ratio = (0.75f - 2 * Mathf.Pow(ratio - 0.5f, 3) - ratio * 0.5f) * 0.9f + 0.1f;
                    visuals.SetCharge(ratio);
                }
                else
                {
                    chargeState = ChargeState.Blink;
                    onDischarged.Invoke();
                    visuals.SetBlink(true);
                    visuals.SetCharge(0);
                }

                break;
            }
            case ChargeState.Blink:
            {
                // Blink uses the discharge ratio, so it ends when that ratio reaches 1.
                var ratio = (Time.time - chargeTime - chargeDuration - chargedStayDuration) / dischargeDuration;
                if (ratio < 1)
                {
                }
                else
                {
                    chargeState = ChargeState.Uncharged;
                    visuals.SetBlink(false);
                }

                break;
            }
        }
    }

    private void FixedUpdate()
    {
        UpdateDevices();
        LerpViewCamera(CameraRegionUpdate());
        // The ground from before this step is kept, because the ground check replaces it and
        // ClimbCheck and MovingPlayerGroundActions compare against the old one.
        var oldGroundData = currentGroundData;
        DetachAndGroundCheck(center.position, groundCheckRadius, groundCheckDistance, SwimJump, EnterGround,
            skipGroundcheck);
        // Climbing is checked after the ground check, so a grabbed wall overrides the ground found
        // this step.
        if (!disallowClimb)
            ClimbCheck(relativeMovement.x, relativeMovement.y, oldGroundData);
        SinkUpdate(-floatRatio);
        GroundSetup(ReferenceEquals(movementType, movements.climb));
        HandleParticles();
        UpdateWalker();
        MovingPlayerGroundActions(oldGroundData);
        if (shouldPeace && !resettingPeace && isGrounded)
            StartCoroutine(ResettingPeace());
    }

    /// <summary>
    /// Turns input into a velocity for Walk(movement). Climbing moves in the wall plane, and other
    /// states use smoothed ground movement with run stamina. Stamina refill is handled for every
    /// state.
    /// </summary>
    private void Walk()
    {
        var movement = Vector3.zero;
        var climbing = ReferenceEquals(movementType, movements.climb);
        var maxPower = (Savegame.self.outfitInfos[(int) Savegame.self.currentOutfit].stamina - 1) / 10f;
        if (climbing)
        {
            wasRunActive = false;
            currentMovement = Vector3.zero;
            if (isGrounded)
            {
                // Pivots the body around a point 1.5 collider radii in front, so turning to face
                // the new wall normal keeps that point fixed.
                var distance = collider.radius * 1.5f;
                var poses = _myTransform.position + _myTransform.forward * distance;
                if (!currentGroundOptions.magnet && Vector3.Angle(Vector3.up, up) > 30)
                    Jump(climbEndJumpHeight);
                else
                {
                    _myTransform.forward = -currentGroundData.normal;
                    _myTransform.position = poses - transform.forward * distance;
                    movement = (_myTransform.up * relativeMovement.y +
                                _myTransform.right * relativeMovement.x) *
                               climbSpeed;
                }
            }
        }
        else
        {
            float factor = speedFactor;
            if (body.swimming)
                factor *= swimSpeedFactor;
            movement = absoluteMovement * factor;
            var speed = movement.magnitude;
            var hasMovement = speed >= 0.01f;
            // In scan/apply view the player stands still while ShouldApply() holds and moves at a
            // quarter of the speed otherwise.
            if (scanMode || applyMode)
            {
                if (ShouldApply())
                    movement = Vector3.zero;
                else
                    movement *= 0.25f;
            }
            else if (animationState.apply)
            {
                movement = Vector3.zero;
            }

            if (absoluteMovement != Vector3.zero)
            {
                // The body turns toward the input direction flattened onto the ground plane, or
                // onto the horizontal plane in the air.
                var mov = Vector3.ProjectOnPlane(absoluteMovement,
                    isGrounded ? currentGroundData.normal : Vector3.up).normalized;
                Utilities.LookDirection(_myTransform, mov, _myTransform.up, 180f, false);
            }

            #region Movement

            // Direction follows the input at once through angleOffset. The magnitude rises by at
            // most acceleration * fixedDeltaTime per step but drops at once. With acceleration 2
            // and a 0.02 s step, going from 0 to 1 takes 25 steps, or 0.5 s.
            var angleOffset = Vector3.SignedAngle(currentMovement, movement, up);
            var oldAcceleration = currentMovement.magnitude;
            var newAcceleration = movement.magnitude;
            var deltaAcceleration = newAcceleration - oldAcceleration;
            if (currentMovement != Vector3.zero)
                currentMovement /= oldAcceleration;
            else if (movement != Vector3.zero)
                currentMovement = movement / newAcceleration;
            if (deltaAcceleration > 0)
                currentMovement *= oldAcceleration + Mathf.Min(deltaAcceleration, this.acceleration * Time.fixedDeltaTime);
            else
                currentMovement *= newAcceleration;
            currentMovement = Quaternion.AngleAxis(angleOffset, up) * currentMovement;
            movement = currentMovement;

            #endregion

            #region Run

            var activeRun = hasMovement && runActive && !body.swimming;
            if (activeRun != wasRunActive)
            {
                if (activeRun)
                {
                    // startRun fires only once stamina has begun refilling since the last run.
                    if (runFill)
                    {
                        runEvents.startRun.Invoke();
                        RunEvent.Invoke();
                        runFill = false;
                    }
                }
                else if (!runRecover)
                {
                    runEvents.stopRun.Invoke();
                }
            }

            wasRunActive = activeRun;

            if (activeRun)
            {
                // Divides by the input speed and scales by 1 + speed * (runFactor - 1). With
                // runFactor 2 and a settled speed of 1, the magnitude becomes 2.
                movement /= speed;
                movement *= 1 + speed * (runFactor - 1);
                // With runDuration 4, running drains one unit every 4 s, from 1 down to -maxPower,
                // where runRecover sets the exhausted state.
                runPower -= Time.fixedDeltaTime / runDuration;
                if (runPower <= -maxPower)
                {
                    runRecover = true;
                    runPower = -maxPower;
                    runEvents.exhausted.Invoke();
                }

                runTime = Time.fixedTime;
                Inventory.RefreshEndurance(runRecover, maxPower);
            }
            else if (ReferenceEquals(movementType, movements.fly))
            {
                // Flight drains stamina the same way, at the slower flyDuration rate.
                runPower -= Time.fixedDeltaTime / flyDuration;
                if (runPower <= -maxPower)
                {
                    runRecover = true;
                    runPower = -maxPower;
                    runEvents.exhausted.Invoke();
                }

                runTime = Time.fixedTime;
                Inventory.RefreshEndurance(runRecover, maxPower);
            }

            #endregion
        }

        // Refill begins runRecoverDelay after the last drain, at 1/runRecoverDuration per second.
        // runRecover clears only on reaching full. With maxPower 1 and the defaults, -1 back to 1
        // takes 8 s.
        if (runPower < 1 && Time.fixedTime >= runTime + runRecoverDelay)
        {
            runFill = true;
            runPower += Time.fixedDeltaTime / runRecoverDuration;
            if (runPower > 1)
            {
                runRecover = false;
                runPower = 1;
                runEvents.recovered.Invoke();
            }

            Inventory.RefreshEndurance(runRecover, maxPower);
        }

        Walk(movement);
    }

    private void UpdateWalker()
    {
        // During stomp and sit the stomp code alone sets the velocity, so Walk is skipped.
        if (!ReferenceEquals(movementType, movements.stomp) && !ReferenceEquals(movementType, movements.sit))
            Walk();

        if (cursor && attacking == null && ReferenceEquals(movementType, movements.fly))
        {
            // With the defaults, flyTime 0.2 gives ratio 0.5 and speed 1. At 0.6 the speed eases
            // to Lerp(-2, 2, 0.5) = 0. After 0.8 it is -2 at ratio 1.
            var downTime = flySettings.upDuration + flySettings.hoverDuration;
            float velocity, ratio;
            if (flyTime < downTime)
            {
                flyTime += Time.fixedDeltaTime;
                ratio = flyTime / flySettings.upDuration;
                if (ratio < 1)
                    velocity = ratio * flySettings.upVelocity;
                else
                    velocity = Mathf.Lerp(-flySettings.downVelocity, flySettings.upVelocity,
                        (downTime - flyTime) / flySettings.hoverDuration);
            }
            else
            {
                velocity = -flySettings.downVelocity;
                ratio = 1;
            }

            // Running out of stamina ends flight.
            if (runRecover)
                SetMovementType(movements.fall);
            // Closes only a ratio share of the gap between the target and the current speed along
            // up, so the climb starts gently.
            body.Accelerate(_myTransform.up * ((velocity - Vector3.Dot(_myTransform.up, body.velocity)) * ratio));
        }

        if (ReferenceEquals(movementType, movements.walk))
            if (!isGrounded)
                SetMovementType(movements.fall);
    }

    public bool isAttacking => attacking != null;

    private void OnAttackStart()
    {
        // shouldCharge records that attack is held. FinishAttack reads it to begin charging if the
        // button is still down when the attack ends.
        shouldCharge = true;
        movementType.OnAttackStart(this);
    }

    private void OnAttackEnd()
    {
        shouldCharge = false;
        movementType.OnAttackEnd(this);
    }

    private void StartPunchAttack()
    {
        // A punch pressed during an attack does not restart the coroutine. It queues the next
        // punch instead.
        if (attacking == null)
            attacking = StartCoroutine(PunchAttacking());
        else
            nextAttack = true;
    }

    private void StartSpinAttack()
    {
        // Releasing attack resolves the charge. Charged or Discharging starts a spin, and every
        // state ends Uncharged.
        switch (chargeState)
        {
            case ChargeState.Charging:
                onStopCharge.Invoke();
                visuals.SetCharge(0);
                break;
            case ChargeState.Charged:
            case ChargeState.Discharging:
                visuals.SetCharge(0);
                if (attacking == null)
                    attacking = StartCoroutine(SpinAttacking());
                break;
            case ChargeState.Blink:
                visuals.SetBlink(false);
                break;
        }

        chargeState = ChargeState.Uncharged;
    }

    /// <summary>
    /// Stops any attack right away, runs both finish paths and FinishAttack, and resets the charge
    /// cycle.
    /// </summary>
    private void StopAttack()
    {
        chargeState = ChargeState.Uncharged;
        visuals.SetCharge(0);
        visuals.SetBlink(false);
        shouldCharge = false;
        if (attacking != null)
        {
            StopCoroutine(attacking);
            FinishSpinAttack();
            FinishPunchAttack();
            FinishAttack();
        }
    }

    /// <summary>
    /// Cancels a rising or falling stomp, and also a sit or stomp-end timer, putting the player in
    /// fall with swimming back on.
    /// </summary>
    private void BreakStomp()
    {
        if (preparingStomp != null)
        {
            StopCoroutine(preparingStomp);
            preparingStomp = null;
            animationState.stomp = false;
            animationState.RefreshVisuals(this);
            SetMovementType(movements.fall);
            body.mightSwim = true;
        }

        if (finishingStomp != null)
        {
            StopCoroutine(finishingStomp);
            finishingStomp = null;
            animationState.sit = false;
            animationState.RefreshVisuals(this);
            SetMovementType(movements.fall);
            body.mightSwim = true;
        }
    }

    private void FinishPunchAttack()
    {
        punchAttacker.enabled = false;
    }

    private void FinishSpinAttack()
    {
        attackRangeVisual.SetActive(false);
        spinAttacker.enabled = false;
    }

    /// <summary>
    /// Clears attacking so that new attacks, scan/apply and movement restarts are allowed again,
    /// then restarts movement.
    /// </summary>
    private void FinishAttack()
    {
        if (shouldCharge)
        {
            chargeTime = Time.time;
            chargeState = ChargeState.Charging;
            onCharge.Invoke();
        }

        robustness = defaultRobustness;
        attacking = null;
        animationState.attack = false;
        animationState.RefreshVisuals(this);
        StartMovement();
    }

    /// <summary>
    /// Each punch keeps its hitbox on for punchAttackDuration, then turns it off for one fixed
    /// step. A queued nextAttack chains another punch that alternates between the left and right
    /// events, and the loop ends otherwise.
    /// </summary>
    private IEnumerator PunchAttacking()
    {
        RefreshThrowPosition();
        StopMovement();
        animationState.attack = true;
        visuals.OnPunch();
        robustness = attackRobustness;
        var endTime = Time.fixedTime + punchAttackDuration;
        onPunchAttack.Invoke();
        onPunchLeft.Invoke();
        var left = true;
        while (true)
        {
            punchAttacker.enabled = true;
            yield return Utilities.yieldFixedUpdate;
            if (Time.fixedTime >= endTime)
            {
                endTime += punchAttackDuration;
                onPunchHit.Invoke();
                punchAttacker.enabled = false;
                yield return Utilities.yieldFixedUpdate;
                if (!nextAttack)
                    break;
                onPunchAttack.Invoke();
                Utilities.Toggle(ref left);
                (left ? onPunchLeft : onPunchRight).Invoke();
                nextAttack = false;
            }
        }

        FinishPunchAttack();
        FinishAttack();
    }

    /// <summary>
    /// The spin hitbox and range visual stay on for spinAttackDuration seconds of scaled time.
    /// </summary>
    private IEnumerator SpinAttacking()
    {
        RefreshThrowPosition();
        StopMovement();
        attackRangeVisual.SetActive(true);
        animationState.attack = true;
        visuals.OnSpin();
        onSpinAttack.Invoke();
        robustness = attackRobustness;
        spinAttacker.enabled = true;
        yield return new WaitForSeconds(spinAttackDuration);
        FinishSpinAttack();
        FinishAttack();
    }

    protected sealed override void OnStartEssenceMode()
    {
        SetMovementType(movements.essence);
    }

    protected sealed override void OnStopEssenceMode()
    {
        // If the view is still floating (floatRatio above 0), OnViewRatioChanged finishes the exit
        // once viewRatio reaches 0.
        if (floatRatio == 0)
        {
            StopEssenceMode(true);
            SetMovementType(movements.walk);
        }
    }

    protected sealed override void OnEssenceChanged()
    {
        // Apply visuals are turned off when the inventory runs out of essence.
        if (!Inventory.essence)
        {
            animationState.essence = false;
            animationState.RefreshVisuals(this);
        }
    }

    public sealed override void OnPush()
    {
        RefreshThrowPosition();
        SetMovementType(movements.fall);
    }

    public override void PlayEssenceHit()
    {
        essenceEvents.onHit.Invoke();
    }

    public override void PlayEssenceThrow()
    {
        essenceEvents.onThrow.Invoke();
    }

    public override void PlayEssenceAbsorb()
    {
        essenceEvents.onAbsorb.Invoke();
    }

    private void StartEssenceMode(bool apply)
    {
        animationState.target = true;
        animationState.essence = apply;
        animationState.RefreshVisuals(this);
        (apply ? essenceEvents.onApplyStart : essenceEvents.onScanStart).Invoke();
    }

    private void StopEssenceMode(bool apply)
    {
        animationState.target = false;
        animationState.RefreshVisuals(this);
        (apply ? essenceEvents.onApplyStop : essenceEvents.onScanStop).Invoke();
    }

    private void FromScanToApply()
    {
        essenceEvents.onScanStop.Invoke();
    }

    private void FromApplyToScan()
    {
        essenceEvents.onApplyStop.Invoke();
        essenceEvents.onScanStart.Invoke();
    }

    /// <summary>
    /// Registered in StartEssence so that a change in the amount of essence while in view mode
    /// swaps between scan and apply.
    /// </summary>
    private void SwitchEssenceMode()
    {
        if (applyMode)
        {
            if (scanMode)
            {
                if (Inventory.essence)
                    FromScanToApply();
                else
                    FromApplyToScan();
                PlayerInfo.GetPlayer(this).crossHair.SetApplyMode(Inventory.essence);
            }
            else
            {
                if (Inventory.essence)
                    StartEssence(ShouldApply());
                else
                    StopEssence();
            }
        }

        OnEssenceChanged();
    }

    /// <summary>
    /// Turns on the crosshair and the camera target mode. Visuals start at once only if viewRatio
    /// is already 0, and otherwise LerpViewCamera starts them when the blend crosses 0.
    /// </summary>
    private void StartEssence(bool shouldApply)
    {
        var data = PlayerInfo.GetPlayer(this);
        OnStartEssenceMode();
        data.crossHair.gameObject.SetActive(true);
        data.cameraController.targetMode = true;
        data.crossHair.SetApplyMode(shouldApply);
        if (viewRatio == 0)
            StartEssenceMode(shouldApply);
        Inventory.AddEssenceChangedCallback(SwitchEssenceMode);
    }

    /// <summary>
    /// Removes the callback that StartEssence added and fires the crosshair before hiding it.
    /// </summary>
    private void StopEssence()
    {
        OnStopEssenceMode();
        Inventory.RemoveEssenceChangedCallback(SwitchEssenceMode);
        var data = PlayerInfo.GetPlayer(this);
        if (data != null)
        {
            data.crossHair.Shoot(this);
            data.crossHair.gameObject.SetActive(false);
            data.cameraController.targetMode = false;
        }
    }

    /// <summary>
    /// Apply is forced off without essence, and asking for both at once is ignored. So
    /// SetViewMode(true) changes nothing while essence is held and turns on scan when none is held.
    /// </summary>
    private void SwitchViewMode(bool scanOn, bool applyOn)
    {
        if (!Inventory.essence)
            applyOn = false;
        if (scanOn && applyOn)
            return;
        if (scanOn == scanMode && applyOn == applyMode)
            return;
        var was = scanMode || applyMode;
        var isActive = scanOn || applyOn;
        if (isActive && was)
        {
            var should = ShouldApply(scanOn, applyOn);
            if (ShouldApply(scanMode, applyMode) != should)
            {
                if (should)
                    FromScanToApply();
                else
                    FromApplyToScan();
                PlayerInfo.GetPlayer(this).crossHair.SetApplyMode(should);
            }
        }
        else if (isActive)
        {
            StartEssence(ShouldApply(scanOn, applyOn));
        }
        else if (was)
        {
            StopEssence();
        }

        // The flags are stored last, so the checks above compare the request against the previous
        // mode.
        this.scanMode = scanOn;
        this.applyMode = applyOn;
    }

    public void SetViewMode(bool on)
    {
        SwitchViewMode(on, on);
    }

    public sealed override void StopActions()
    {
        SetViewMode(false);
    }

    private void LerpViewCamera()
    {
        viewCameraSettings.LerpViewCamera(cameraSettings, perspectiveCameraSettings, viewRatio);
        OnViewRatioChanged(viewRatio);
    }

    [SerializeField] private ScanApplySettings scanApplySettings = new ScanApplySettings
    {
        applyStartDuration = 0.5f,
        applyStopDuration = 0.5f,
        scanStartDuration = 0.5f,
        scanStopDuration = 0.5f
    };

    [Serializable]
    private struct ScanApplySettings
    {
        public float scanStartDuration;
        public float applyStartDuration;
        public float scanStopDuration;
        public float applyStopDuration;
    }

    /// <summary>
    /// Moves viewRatio toward -1 for apply, +1 for scan and 0 for neither, by fixedDeltaTime /
    /// duration per step. With 0.5 s and a 0.02 s step that is 0.04, or 25 steps. A region change
    /// forces a step even at the limit.
    /// </summary>
    private void LerpViewCamera(bool regionChanged)
    {
        if (scanMode || applyMode)
        {
            if (PlayerInfo.GetPlayer(this) == null)
                return;
            if (ShouldApply())
            {
                if (viewRatio <= -1 && !regionChanged)
                    return;
                viewRatio -= Time.fixedDeltaTime / scanApplySettings.applyStartDuration;
                if (viewRatio <= -1)
                    viewRatio = -1;
            }
            else
            {
                if (viewRatio >= 1 && !regionChanged)
                    return;
                var lastView = viewRatio < 0;
                viewRatio += Time.fixedDeltaTime / scanApplySettings.scanStartDuration;
                // Scan visuals start when the ratio moves from apply territory (below 0) to 0 or
                // above.
                if (lastView && viewRatio >= 0)
                    StartEssenceMode(false);
                if (viewRatio > 1)
                    viewRatio = 1;
            }
        }
        else if ((viewRatio > 0) | regionChanged)
        {
            viewRatio -= Time.fixedDeltaTime / scanApplySettings.scanStopDuration;
            if (viewRatio < 0)
                viewRatio = 0;
        }
        else if (viewRatio < 0)
        {
            viewRatio += Time.fixedDeltaTime / scanApplySettings.applyStopDuration;
            if (viewRatio > 0)
                viewRatio = 0;
        }

        LerpViewCamera();
    }

    public sealed override void SetShock(bool shock)
    {
        // While shocked, visuals are locked, and contextual animation 3 plays as the shock starts.
        animationState.blockVisuals = shock;
        if (shock)
            visuals.PlayContextual(3);
    }
    #endregion
}
