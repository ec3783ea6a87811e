/*
 * Abstract base for a controllable character built on ExtendedEntity. Each step, UpdateDevices
 * works out braking, clears the movement vectors, lets the attached Controller refill them, and
 * raises move start and stop callbacks on changes. CameraRegionUpdate, advanced by fixedDeltaTime,
 * blends camera settings between the default and region values. Input arrives through ApplyAction
 * and goes to swappable ActionCall slots that other code installs with the Switch methods. Stun
 * and invulnerability run as coroutines whose handles double as state flags,
 * AnimationState.RefreshVisuals picks one visual by priority, and Change or Replace hand control
 * to another Player.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UltEvents;

public abstract class Player : ExtendedEntity, Stunnable
{
    public string actionMap = "Default";

    /// <summary>
    /// Local rotation captured in InitEntity and restored by ResetToOrigin.
    /// </summary>
    private Quaternion baseRotation;
    [SerializeField] private bool destroyWhenKilled;
    /// <summary>
    /// Optional prefab spawned by Die at the player's pose, scaled uniformly by remainingScale.
    /// </summary>
    [SerializeField] private GameObject remaining;
    [SerializeField] private float remainingScale = 1f;

    public Controller device;
    public PlayerVisuals visuals;
    /// <summary>
    /// While true, UpdateDevices skips the brake check and the move start or stop notification, but
    /// it still clears movement and polls the device.
    /// </summary>
    protected bool resettingPeace = false;
    /// <summary>
    /// Peace only raises this flag; nothing in this class reads it.
    /// </summary>
    protected bool shouldPeace = false;

    [SerializeField, HideInInspector] public PlayerHome home = null;

    public abstract bool isGrounded { get; }

    public Vector3 origin { get; protected set; }

    /// <summary>
    /// Restores world position but local rotation, matching how InitEntity captured them.
    /// </summary>
    public void ResetToOrigin()
    {
        _myTransform.position = origin;
        _myTransform.localRotation = baseRotation;
    }

    public bool dead { get; set; }

    /// <summary>
    /// Sealed so that no subclass lets a dead player attack.
    /// </summary>
    protected sealed override bool canAttack => !dead;
    public virtual bool canLeave => true;

    public virtual Vector3 viewForward => _myTransform.forward;

    public virtual bool canEnter => false;
    protected virtual bool canTalk => true;

    public virtual void SetTransform(Transform goal)
    {
        _myTransform.position = goal.position;
        _myTransform.rotation = goal.rotation;
    }

    public void Peace()
    {
        shouldPeace = true;
    }

    /// <summary>
    /// Braking means the planar velocity relative to restVelocity has squared length above 0.5
    /// while the input does not point along the current velocity. With velocity (2,0,0), zero
    /// restVelocity and no input, 4 &gt; 0.5 and the dot product is 0, so brake is on. Visuals
    /// refresh only when the flag flips.
    /// </summary>
    protected void UpdateDevices()
    {
        if (!resettingPeace && body)
        {
            var wasBraking = animationState.brake;
            var planarVelocity = Vector3.ProjectOnPlane(body.velocity, up);
            animationState.brake = Vector3.ProjectOnPlane(planarVelocity - restVelocity, Vector3.up).sqrMagnitude > 0.5f &&
                                   Vector3.Dot(Vector3.ProjectOnPlane(absoluteMovement, up), planarVelocity) <= 0f;
            if (wasBraking != animationState.brake)
                animationState.RefreshVisuals(this);
        }

        // Taken before the vectors are cleared so the press and release edge can be found. With no
        // device, or while stunned, movement stays zero, so a held move ends and
        // MoveChanged(false) fires.
        var hadMoveInput = moveInput;
        relativeMovement = Vector2.zero;
        absoluteMovement = Vector3.zero;

        if (device && !isStunned)
            device.UpdatePlayer(this);

        if (!resettingPeace)
        {
            var hasMoveInput = moveInput;
            if (hadMoveInput != hasMoveInput)
                MoveChanged(hasMoveInput);
        }
    }

    #region Replacement

    public static void Replace(Player player, Player replacement) => player.Replace(replacement);

    /// <summary>
    /// Copies cursor, team and device before telling the cursor and device about the replacement,
    /// so it is fully wired when they refresh. Updates the PlayerInfo entry only if one exists. It
    /// neither disables nor destroys this player; Switch keeps it and Replace destroys it.
    /// </summary>
    public Player Change(Player replacement)
    {
        Inventory.HideEndurance();
        replacement.gameObject.SetActive(true);
        replacement.cursor = cursor;
        replacement._team = _team;
        replacement.device = device;
        cursor.RefreshPlayer(replacement);
        device.RefreshPlayer(replacement);

        var info = PlayerInfo.GetPlayer(this);
        if (info != null)
        {
            PlayerInfo.canTalk = replacement.canTalk;
            info.player = replacement;
            info.crossHair.gameObject.SetActive(false);
        }

        return replacement;
    }

    /// <summary>
    /// Stops this body first so the player left behind does not keep drifting.
    /// </summary>
    public Player Switch(Player replacement)
    {
        if (body)
            body.velocity = Vector3.zero;

        return Change(replacement);
    }

    public void Replace(Player replacement)
    {
        // An asset that is not in a scene has a null scene name, so a prefab gets instantiated at
        // this pose under the same parent and takes over the velocity. An existing scene object is
        // used as it is.
        if (replacement.gameObject.scene.name == null)
        {
            replacement = Instantiate(replacement, _myTransform.position, _myTransform.rotation, _myTransform.parent);
            replacement.body.velocity = body.velocity;
        }

        Change(replacement);
        replacement.damageable = damageable;
        Destroy(gameObject);
    }

    #endregion

    #region Essence

    /// <summary>
    /// These hooks and the other empty essence methods are never called by this class and do
    /// nothing here.
    /// </summary>
    protected virtual void OnStartEssenceMode()
    {
    }

    protected virtual void OnStopEssenceMode()
    {
    }

    protected virtual void OnEssenceChanged()
    {
    }

    public virtual void PlayEssenceHit()
    {
    }

    public virtual void PlayEssenceThrow()
    {
    }

    public virtual void PlayEssenceAbsorb()
    {
    }

    #endregion

    #region Camera
    
    /// <summary>
    /// Base of every blend. InitEntity creates an empty one if none is assigned.
    /// </summary>
    public PlayerCameraSettings defaultCameraSettings;
    
    /// <summary>
    /// The live region values in _regionCameraSettings are blended from prev to next as
    /// regionCameraRatio goes from 0 to 1.
    /// </summary>
    private PlayerCameraSettings prevRegionCameraSettings;
    private PlayerCameraSettings nextRegionCameraSettings;
    private PlayerCameraSettings _regionCameraSettings;

    /// <summary>
    /// While true, CameraRegionUpdate moves regionRatio toward 1; while false, toward 0.
    /// </summary>
    private bool hasRegionCamera = false;
    private float regionCameraRatio = 1f;
    
    /// <summary>
    /// The getter returns the internal instance, not the object last assigned. The setter copies
    /// into instances created in InitEntity, so it needs InitEntity to have run.
    /// </summary>
    public PlayerCameraSettings regionCameraSettings
    {
        get => _regionCameraSettings;
        set
        {
            // Null only clears the flag and keeps the last region values, so the fade back to the
            // default blends away from them.
            if (!value)
            {
                hasRegionCamera = false;
                return;
            }

            // If a region is already partly shown, blend from the current region values to the new
            // ones; otherwise snap all three copies.
            if (regionRatio > 0)
            {
                prevRegionCameraSettings.Set(_regionCameraSettings);
                nextRegionCameraSettings.Set(value);
                regionCameraRatio = 0;
            }
            else
            {
                prevRegionCameraSettings.Set(value);
                nextRegionCameraSettings.Set(value);
                _regionCameraSettings.Set(value);
                regionCameraRatio = 1;
            }
            
            hasRegionCamera = true;
        }
    }

    public PlayerCameraSettings cameraSettings { get; private set; }
    public PlayerCameraSettings perspectiveCameraSettings { get; private set; }
    public float viewRatio { get; protected set; }
    /// <summary>
    /// 0 shows only defaultCameraSettings and 1 shows only the region settings.
    /// </summary>
    public float regionRatio { get; private set; } = 0f;
    
    /// <summary>
    /// Skips only the outer default-to-region fade. The setter runs with the old regionRatio, so a
    /// region-to-region blend it starts still plays in CameraRegionUpdate. Passing null drops
    /// straight to the default settings.
    /// </summary>
    public void SetRegionCameraDirect(PlayerCameraSettings settings)
    {
        regionCameraSettings = settings;
        regionRatio = settings ? 1f : 0f;
        perspectiveCameraSettings.Set(settings ? settings : defaultCameraSettings);
    }

    #endregion

    #region Actions

    protected bool scanMode = false;
    protected bool applyMode = false;

    public virtual void ApplyEssence()
    {
    }

    public virtual void InterruptApplyEssence()
    {
    }

    public virtual void SetScanMode(bool on)
    {
    }

    public virtual void SetApplyMode(bool on)
    {
    }

    protected bool ShouldApply()
    {
        return ShouldApply(scanMode, applyMode);
    }

    /// <summary>
    /// Scan off gives true. Scan on with apply off gives false. Both on gives the result of
    /// Inventory.essence.
    /// </summary>
    protected bool ShouldApply(bool scanOn, bool applyOn)
    {
        if (!scanOn)
            return true;

        if (!applyOn)
            return false;

        return Inventory.essence;
    }

    public virtual void StopActions()
    {
    }

    #endregion

    public PlayerCursor cursor;

    #region Detection

    public sealed override bool detectable => true;
    public virtual Vector3 up => _myTransform.up;
    public virtual Vector3 visualUp => up;

    [SerializeField] private UltEvent onTargetDetected, onTargetUndetected;

    private Entity _target;
    /// <summary>
    /// Assigning the same value does nothing. Otherwise the old target is released and its event
    /// fired before the new one is targeted, and either side may be null.
    /// </summary>
    public Entity target
    {
        get => _target;
        set
        {
            if (target == value)
                return;
            
            if (_target)
            {
                _target.OnUntarget(this);
                onTargetUndetected.Invoke();
            }

            _target = value;

            if (_target)
            {
                _target.OnTarget(this);
                onTargetDetected.Invoke();
            }
        }
    }

    #endregion

    #region Life and damage

    public Damageable damageable = null;

    /// <summary>
    /// Any hit, even during invulnerability, ends a running stun. An invulnerability window opens
    /// only when damageable reports true from OnAttacked.
    /// </summary>
    protected override void OnDamage(Entity attacker, Attacker.Data data)
    {
        base.OnDamage(attacker, data);
        
        if (isStunned)
            FinishStun();
        
        if (invulnerable)
            return;

        if (damageable && damageable.OnAttacked(this, data))
            invulnerable = true;
    }

    #endregion

    #region Movement

    public virtual bool cameraFollowDirect => isGrounded;

    /// <summary>
    /// Recomputed in CameraRegionUpdate as external plus internal. The external part is zeroed
    /// there, so it must be supplied again before every call, while the internal part persists.
    /// UpdateDevices measures braking relative to it.
    /// </summary>
    public Vector3 restVelocity { get; private set; }
    public Vector3 externalRestVelocity { get; set; }
    public Vector3 internalRestVelocity { get; set; }

    public Vector3 groundVelocity { get; protected set; }
    public int collisionLayerMask { get; private set; }
    
    #endregion

    #region Input actions

    /// <summary>
    /// None and values not listed do nothing.
    /// </summary>
    public void ApplyAction(Action action, bool start)
    {
        switch (action)
        {
            case Action.Threat:
                Threat(start);
                break;
            case Action.Jump:
                Jump(start);
                break;
            case Action.Attack:
                Attack(start);
                break;
            case Action.FarAttack:
                FarAttack(start);
                break;
            case Action.Throw:
                Throw(start);
                break;
            case Action.Talk:
                Talk(start);
                break;
            case Action.Special:
                Special(start);
                break;
        }
    }

    public virtual void OnBlock()
    {
        
    }

    /// <summary>
    /// Values are explicit and not in name order. Unity stores serialized enums as their numbers,
    /// so renumbering changes how saved data maps.
    /// </summary>
    [System.Serializable]
    public enum Action
    {
        None = 0,
        Threat = 6,
        Jump = 1,
        Attack = 2,
        FarAttack = 7,
        Throw = 3,
        Talk = 4,
        Special = 5
    }

    /// <summary>
    /// A default instance has two null callbacks, and invoking it does nothing.
    /// </summary>
    public struct ActionCall
    {
        public Utilities.Call onStart;
        public Utilities.Call onEnd;

        public ActionCall(Utilities.Call onStart, Utilities.Call onEnd)
        {
            this.onStart = onStart;
            this.onEnd = onEnd;
        }

        public void Invoke(bool start)
        {
            var call = start ? onStart : onEnd;

            call?.Invoke();
        }
    }

    private ActionCall threatAction;
    /// <summary>
    /// Installs the new pair, then calls the old pair's onEnd so a handler replaced mid-press still
    /// gets its release. Returns the old pair so the caller can put it back later. The other
    /// per-action Switch methods work the same way.
    /// </summary>
    public ActionCall SwitchThreatAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = threatAction;
        threatAction = new ActionCall(onStart, onEnd);
        result.onEnd?.Invoke();
        return result;
    }

    private ActionCall jumpAction;
    public ActionCall SwitchJumpAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = jumpAction;
        jumpAction = new ActionCall(onStart, onEnd);
        result.onEnd?.Invoke();
        return result;
    }

    private ActionCall attackAction;
    public ActionCall SwitchAttackAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = attackAction;
        attackAction = new ActionCall(onStart, onEnd);
        result.onEnd?.Invoke();
        return result;
    }

    private ActionCall farAttackAction;
    public ActionCall SwitchFarAttackAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = farAttackAction;
        farAttackAction = new ActionCall(onStart, onEnd);
        result.onEnd?.Invoke();
        return result;
    }

    private ActionCall throwAction;
    public ActionCall SwitchThrowAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = throwAction;
        throwAction = new ActionCall(onStart, onEnd);
        result.onEnd?.Invoke();
        return result;
    }

    private ActionCall talkAction;
    public ActionCall SwitchTalkAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = talkAction;
        talkAction = new ActionCall(onStart, onEnd);
        result.onEnd?.Invoke();
        return result;
    }

    private ActionCall specialAction;
    public ActionCall SwitchSpecialAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = specialAction;
        specialAction = new ActionCall(onStart, onEnd);
        result.onEnd?.Invoke();
        return result;
    }

    /// <summary>
    /// Unknown actions return an empty pair and change nothing.
    /// </summary>
    public ActionCall SwitchAction(Action action, Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        switch (action)
        {
            case Action.Threat:
                return SwitchThreatAction(onStart, onEnd);
            case Action.Jump:
                return SwitchJumpAction(onStart, onEnd);
            case Action.Attack:
                return SwitchAttackAction(onStart, onEnd);
            case Action.FarAttack:
                return SwitchFarAttackAction(onStart, onEnd);
            case Action.Throw:
                return SwitchThrowAction(onStart, onEnd);
            case Action.Talk:
                return SwitchTalkAction(onStart, onEnd);
            case Action.Special:
                return SwitchSpecialAction(onStart, onEnd);
            default:
                return new ActionCall();
        }
    }

    private ActionCall moveChangedAction;
    /// <summary>
    /// Unlike the action slots, this does not call the old onEnd.
    /// </summary>
    public ActionCall SwitchMoveChangedAction(Utilities.Call onStart = null, Utilities.Call onEnd = null)
    {
        var result = moveChangedAction;
        moveChangedAction = new ActionCall(onStart, onEnd);
        return result;
    }

    public void Threat(bool start) => threatAction.Invoke(start);
    public void Jump(bool start) => jumpAction.Invoke(start);
    /// <summary>
    /// Sends only the press; no release follows.
    /// </summary>
    public static void ForceJump(Player player) => player.Jump(true);
    public void Attack(bool start) => attackAction.Invoke(start);
    public void FarAttack(bool start) => farAttackAction.Invoke(start);
    public void Throw(bool start) => throwAction.Invoke(start);
    public void Talk(bool start) => talkAction.Invoke(start);
    public void Special(bool start) => specialAction.Invoke(start);
    
    private void MoveChanged(bool start)
    {
        if (cursor) cursor.SetMoving(start);
        animationState.moving = start;
        animationState.RefreshVisuals(this);
        
        if (start) moveChangedAction.onStart?.Invoke();
        else moveChangedAction.onEnd?.Invoke();
    }

    public virtual void Run(bool start)
    {
    }
    
    /// <summary>
    /// Only absoluteMovement counts, so a non-zero relativeMovement with zero absoluteMovement is
    /// no input.
    /// </summary>
    public bool moveInput => absoluteMovement != Vector3.zero;
    public Vector3 absoluteMovement { get; set; }
    public Vector2 relativeMovement { get; set; }

    #endregion
    
    #region Monobehaviour

    /// <summary>
    /// Every renderer under this object is collected at init, and all are re-enabled when
    /// invulnerability ends.
    /// </summary>
    private Renderer[] blinkers;
    private Coroutine stoppingInvulnerable;
    /// <summary>
    /// Kept as a field, so the calls below change this struct in place rather than a copy.
    /// </summary>
    protected AnimationState animationState;
    private Coroutine stunning;

    public void RefreshLayer()
    {
        collisionLayerMask = Utilities.GetColissionLayerMask(gameObject);
    }

    /// <summary>
    /// Does nothing while any region blend is showing, so the blended perspective is not
    /// overwritten.
    /// </summary>
    public void RefreshCameras()
    {
        if (regionRatio > 0)
            return;
        
        cameraSettings.Set(defaultCameraSettings);
        perspectiveCameraSettings.Set(defaultCameraSettings);
    }

    /// <summary>
    /// The camera instances are created before RefreshCameras and before any region assignment can
    /// copy into them. The device falls back to one on this object. InitPlayer runs last, so
    /// subclasses see all of this.
    /// </summary>
    protected sealed override void InitEntity()
    {
        RefreshLayer();
        
        cameraSettings = new PlayerCameraSettings();
        perspectiveCameraSettings = new PlayerCameraSettings();
        prevRegionCameraSettings = new PlayerCameraSettings();
        nextRegionCameraSettings = new PlayerCameraSettings();
        _regionCameraSettings = new PlayerCameraSettings();

        if (!defaultCameraSettings)
            defaultCameraSettings = new PlayerCameraSettings();
        
        RefreshCameras();
        
        blinkers = GetComponentsInChildren<Renderer>();

        if (!device)
            device = GetComponent<Controller>();
        
        origin = transform.position;
        baseRotation = transform.localRotation;

        if (damageable)
            damageable.Init();

        InitPlayer();
    }

    protected virtual void InitPlayer()
    {
    }
    
    public bool isStunned => stunning != null;
    
    protected virtual void StartStun()
    {
    }

    protected virtual void StopStun()
    {
    }

    private void ResetBlinkers()
    {
        foreach (var blinker in blinkers)
            blinker.enabled = true;
    }
    private void FlipBlinkers()
    {
        foreach (var blinker in blinkers)
            blinker.enabled = !blinker.enabled;
    }
    /// <summary>
    /// Ends by clearing through the property, which also re-enables every blinker.
    /// </summary>
    private IEnumerator StoppingInvulnerable()
    {
        yield return new WaitForSeconds(invulnerableTime);
        invulnerable = false;
    }
    
    /// <summary>
    /// Invulnerable exactly while the timer coroutine runs. With invulnerableTime 0, setting true
    /// does nothing, so the player stays vulnerable.
    /// </summary>
    protected bool invulnerable
    {
        get => stoppingInvulnerable != null;
        set
        {
            if (value == invulnerable)
                return;
            
            if (value)
            {
                if (invulnerableTime == 0)
                    return;

                stoppingInvulnerable = StartCoroutine(StoppingInvulnerable());
            }
            else
            {
                StopCoroutine(stoppingInvulnerable);
                stoppingInvulnerable = null;
                ResetBlinkers();
            }
        }
    }

    /// <summary>
    /// Refused while invulnerable. A new stun during a stun restarts the timer and calls StartStun
    /// again with no StopStun in between.
    /// </summary>
    public bool Stun(float time)
    {
        if (invulnerable)
            return false;
        
        if (stunning != null)
            StopCoroutine(stunning);
        
        StartStun();
        
        stunning = StartCoroutine(Stunning(time));
        
        animationState.RefreshVisuals(this);
        
        return true;
    }

    public void GroundStun(float time)
    {
        if (!isGrounded)
            return;
        
        Stun(time);
    }

    public void FinishStun()
    {
        StopStun();
        StopCoroutine(stunning);
        stunning = null;
        animationState.RefreshVisuals(this);
    }

    /// <summary>
    /// The timer starts only on landing, so a stun in the air lasts the airtime plus time.
    /// </summary>
    private IEnumerator Stunning(float time)
    {
        while (!isGrounded)
            yield return null;
        
        yield return new WaitForSeconds(time);
        
        FinishStun();
    }

    /// <summary>
    /// Returns true while the outer default-to-region fade is moving. At 0.02 fixed steps, enabling
    /// a region from ratio 0 puts the view halfway between the default and region settings after 25
    /// calls and fully on the region after 50, after which it returns false. Both ratios are
    /// clamped to exactly 1 because the equality test below relies on it.
    /// </summary>
    protected bool CameraRegionUpdate()
    {
        restVelocity = externalRestVelocity + internalRestVelocity;

        externalRestVelocity = Vector3.zero;

        if (regionCameraRatio < 1f)
        {
            regionCameraRatio += Time.fixedDeltaTime;
            if (regionCameraRatio > 1f)
                regionCameraRatio = 1f;
            
            _regionCameraSettings.Lerp(prevRegionCameraSettings, nextRegionCameraSettings, regionCameraRatio);

            // Once the region is fully shown, the view follows a region-to-region blend directly.
            if (hasRegionCamera && regionRatio == 1f)
                perspectiveCameraSettings.Set(_regionCameraSettings);
        }
        
        if (hasRegionCamera)
        {
            if (regionRatio < 1f)
            {
                regionRatio += Time.fixedDeltaTime;
                if (regionRatio > 1f)
                    regionRatio = 1f;

                perspectiveCameraSettings.Lerp(defaultCameraSettings, _regionCameraSettings, regionRatio);
                
                return true;
            }
        }
        else if (regionRatio > 0f)
        {
            regionRatio -= Time.fixedDeltaTime;
            if (regionRatio < 0f)
                regionRatio = 0f;
 
            perspectiveCameraSettings.Lerp(defaultCameraSettings, _regionCameraSettings, regionRatio);

            return true;
        }

        return false;
    }

    public virtual void SetBlink(bool blink)
    {
    }

    /// <summary>
    /// Disabling the component afterward stops its Unity update callbacks, and dead also blocks
    /// attacks.
    /// </summary>
    public void Kill()
    {
        dead = true;
        
        OnKilled();

        enabled = false;
    }
    
    public virtual void ContextAnimation(uint index)
    {
        if (visuals)
            visuals.PlayContextual(index);
    }

    public virtual void SetShock(bool shock)
    {
    }

    protected virtual void OnKilled()
    {
        Die();
    }

    /// <summary>
    /// Seconds of invulnerability after a hit; 0 turns it off.
    /// </summary>
    [SerializeField] private float invulnerableTime = 4f;

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the remains below can still read
    /// the transform.
    /// </summary>
    public void Die()
    {
        DropLoot();
        
        if (destroyWhenKilled)
            Destroy(gameObject);
        
        if (remaining)
        {
            var instance = Instantiate(remaining, _myTransform.position, _myTransform.rotation);
            instance.transform.localScale = Vector3.one * remainingScale;
        }
    }

    protected struct AnimationState
    {
        public bool moving;
        public bool brake;
        public bool fly;
        public bool climb;
        public bool damage;
        public bool attack;
        public bool essence;
        public bool target;
        public bool apply;
        public bool stomp;
        public bool sit;
        public bool grind;
        public bool sink;
        public bool swim;
        public bool blockVisuals;

        /// <summary>
        /// Picks one visual by fixed priority and stops at the first flag that holds. Attack calls
        /// nothing but still ends idle. Brake applies only when canBrake is true; otherwise a
        /// moving player gets OnWalk. Idle is the only branch that returns before OnStopIdle.
        /// </summary>
        public void RefreshVisuals(Player player)
        {
            if (blockVisuals)
                return;
            
            if (!player.visuals)
                return;

            if (damage)
            {
                player.visuals.OnDamage();
            }
            else if (sink || (swim && !player.isGrounded))
            {
                player.visuals.OnSwim();
            }
            else if (player.isStunned)
            {
                player.visuals.OnStun();
            }
            else if (fly)
            {
                player.visuals.OnFly();
            }
            else if (stomp)
            {
                player.visuals.OnStomp();
            }
            else if (sit)
            {
                player.visuals.OnSit();
            }
            else if (attack)
            {
                // do nothing
            }
            else if (climb)
            {
                player.visuals.OnClimb();
            }
            else if (apply)
            {
                player.visuals.OnApply();
            }
            else if (target)
            {
                if (essence) player.visuals.OnTarget();
                else player.visuals.OnScan();
            }
            else if (!player.isGrounded)
            {
                player.visuals.OnFall();
            }
            else if (grind)
            {
                player.visuals.OnGrind();
            }
            else if (brake && player.visuals.canBrake)
            {
                player.visuals.OnBrake();
            }
            else if (moving)
            {
                player.visuals.OnWalk();
            }
            else
            {
                player.visuals.OnStartIdle(player);
                return;
            }
            
            player.visuals.OnStopIdle();
        }
    }
    
    #endregion
}

/// <summary>
/// Side-on player that moves in the plane of its own right and up axes. Each fixed step it pulls
/// the velocity toward target speeds, removes the forward component and pins its local z to 0.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public sealed class Player2D : Player
{
    #region Physics

    /// <summary>
    /// While set, vertical speed is pulled toward wallSpeed with wallFriction and jumping is
    /// refused. OnDisable clears it.
    /// </summary>
    public WallMover wallMover { get; set; }

    [SerializeField] private float walkSpeed = 4f, fallSpeed = 4f;
    [SerializeField] private float jumpSpeed = 1f, jumpAcceleration = 1f;
    /// <summary>
    /// Acceleration friction applies while speeding up in the target's direction, and break
    /// friction in every other case. The factor from HalfTimeFactor scales the gap to the target,
    /// so it is the fraction closed this step.
    /// </summary>
    [SerializeField] private float accelerationFriction = 4f, breakFriction = 4f;
    [SerializeField] private float fallFriction = 1f, wallFriction = 4f;
    [SerializeField] private float movementScale = 1f;

    /// <summary>
    /// Starts true and is cleared two fixed steps after enable. It becomes true again at a
    /// WallExit, so each exit triggers only once.
    /// </summary>
    private bool outside = true;

    private Rigidbody rigidbody;
    private bool jumping = false, grounded = false;
    public override bool isGrounded => grounded;

    #endregion

    #region MonoBehaviour

    [SerializeField] private Renderer renderer = null;
    /// <summary>
    /// The shader flag is lastMirror == mirror, so this inverts facing. With mirror false, moving
    /// left sets the flag false.
    /// </summary>
    [SerializeField] private bool mirror;

    [SerializeField] private UltEvent onDamage, onLeave, onJump;

    [SerializeField] private Player2DMaterials materials;

    public override Vector3 viewForward => transform.up;

    protected override void InitPlayer()
    {
        rigidbody = GetComponent<Rigidbody>();
        // The starting facing comes from the flag already on the material.
        lastMirror = Utilities.GetBool(renderer.material, ShaderID.mirror);
    }

    private void OnEnable()
    {
        SwitchJumpAction(OnJumpStart, OnJumpEnd);
        SwitchMoveChangedAction(OnMoveStart, OnMoveEnd);
        
        StartCoroutine(SettingInside());
    }

    private IEnumerator SettingInside()
    {
        yield return Utilities.yieldFixedUpdate;
        yield return Utilities.yieldFixedUpdate;
        outside = false;
    }

    /// <summary>
    /// Clearing the jump slot calls OnJumpEnd, so jumping resets. The move handlers stay installed.
    /// </summary>
    private void OnDisable()
    {
        SwitchJumpAction();

        wallMover = null;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (outside)
            return;
        
        var wallExit = col.GetComponent<WallExit>();
        if (!wallExit)
            return;
        if (!wallExit.enabled)
            return;

        outside = true;
        
        if (wallExit.damage)
            onDamage.Invoke();

        onLeave.Invoke();
    }

    /// <summary>
    /// grounded is cleared at once; the ground check runs only while falling or grounded, so the
    /// player cannot be re-grounded on the way up.
    /// </summary>
    private void OnJumpStart()
    {
        if (!grounded)
            return;

        if (wallMover)
            return;
        
        rigidbody.AddForce(jumpSpeed * movementScale * transform.up, ForceMode.VelocityChange);

        onJump.Invoke();
        
        jumping = true;
        grounded = false;
        RefreshMaterial();
    }

    /// <summary>
    /// Releasing jump stops the upward correction, so a short press gives a lower jump.
    /// </summary>
    private void OnJumpEnd()
    {
        jumping = false;
    }

    private void RefreshMirror()
    {
        Utilities.SetBool(renderer.material, ShaderID.mirror, lastMirror == mirror);
    }

    /// <summary>
    /// In the air the jump material stays, and landing picks the right one through RefreshMaterial.
    /// </summary>
    private void OnMoveStart()
    {
        if (!grounded)
            return;
        
        renderer.material = materials.run;
        RefreshMirror();
    }

    private void OnMoveEnd()
    {
        if (!grounded)
            return;
        
        renderer.material = materials.idle;
        RefreshMirror();
    }

    private bool lastMirror;
    private void TryRefreshMirror()
    {
        // Dead zone: x = 0.05 keeps the last facing, while x = -0.5 faces left.
        if (Mathf.Abs(relativeMovement.x) < 0.1f)
            return;
        
        var currentMirror = relativeMovement.x < 0;
        if (currentMirror == lastMirror)
            return;
        
        lastMirror = currentMirror;
        
        RefreshMirror();
    }

    public void RefreshOutfit(Player2DMaterials materials)
    {
        this.materials = materials;
        RefreshMaterial();
    }

    private void RefreshMaterial()
    {
        // Grounded shows run or idle depending on input, and airborne shows jump. The mirror flag
        // is applied again after every swap.
        renderer.material = grounded ? moveInput ? materials.run : materials.idle : materials.jump;
        RefreshMirror();
    }
    
    private void FixedUpdate()
    {
        UpdateDevices();
        TryRefreshMirror();
        
        // With walkSpeed 4, scale 1 and x = 1, the target is 4. A current speed of 1 uses
        // acceleration friction, 5 uses break friction, and a target of 0 always uses break
        // friction.
        var targetSpeed = relativeMovement.x * walkSpeed * movementScale;
        var currentSpeed = Vector3.Dot(rigidbody.velocity, transform.right);
        var currentFall = Vector3.Dot(rigidbody.velocity, transform.up);
        var currentStable = Vector3.Dot(rigidbody.velocity, transform.forward);

        var friction = ((targetSpeed > 0 && targetSpeed > currentSpeed) ||
                        (targetSpeed < 0 && targetSpeed < currentSpeed)
            ? accelerationFriction
            : breakFriction);

        var jumpCorrection = 0f;
        // Only while rising with jump held does jumpAcceleration per step push against the pull
        // toward -fallSpeed.
        if  (!grounded && jumping && currentFall > 0)
            jumpCorrection = jumpAcceleration * Time.fixedDeltaTime;

        var fall = wallMover 
            ? (wallMover.wallSpeed - currentFall) * Utilities.HalfTimeFactor(wallFriction, Time.fixedDeltaTime) 
            : (-fallSpeed * movementScale - currentFall) * Utilities.HalfTimeFactor(fallFriction, Time.fixedDeltaTime) + jumpCorrection;
                
        // The whole forward component is removed, keeping motion in the plane.
        rigidbody.AddForce(transform.right * ((targetSpeed - currentSpeed) * Utilities.HalfTimeFactor(friction, Time.fixedDeltaTime)) + 
                           transform.up * fall + 
                           -transform.forward * currentStable, ForceMode.VelocityChange);

        var wasGrounded = grounded;
        
        // Checked only while not rising, or when already grounded. Triggers are ignored.
        if (currentFall <= 0 || grounded)
            grounded = Physics.SphereCast(transform.position, 0.25f, -transform.up, out _, 0.25f, -5, QueryTriggerInteraction.Ignore);

        if (wasGrounded != grounded)
            RefreshMaterial();
        
        var position = transform.localPosition;
        position.z = 0;
        transform.localPosition = position;
    }

    #endregion
}
