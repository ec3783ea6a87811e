using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for players whose look is driven by an Animator. A parameter write is skipped unless the
/// controller declares that parameter, so controllers may omit any of them.
/// </summary>
public abstract class AnimatedPlayer : MovingPlayer
{
    //Animator has to have correct structur with correct names (see framgents)

    [SerializeField] private Transform _offsetTransform;
    protected sealed override Transform offsetTransform => _offsetTransform;// just set the transform position and rotation on the animated transform

    [SerializeField] protected Animator animator;// Animator that is used for the appearance of the player. This can be the same animator used for the bodyOffset animations but does not have to be.

    /// <summary>
    /// Hashes of the parameters the controller actually declares, filled once in InitPlayer.
    /// </summary>
    [SerializeField] private float animatorStartSpeed = 1; private HashSet<int> animatorParameters = new HashSet<int>();

    [SerializeField] private bool resetOnRelease = true; //should a trigger animation (breakAttack(e)) also reset (attack(e)) i.e. cancel the animation when not needed anymore. Set this to true in most cases.

    /// <summary>
    /// Set in FixedUpdate once a ground is found, and cleared in Update once per 0.2 s of fixed
    /// time, so the ground check is skipped in between.
    /// </summary>
    private bool skipGroundcheck;

    protected virtual float groundCheckDistance => defaultGroundCheckDistance;

    #region Animations
    private static class Parameters
    {
        //fragment, which animations are added to the external fragment
        public static int grounded = Animator.StringToHash("Grounded");//For every move-like type of which no extra animation should be used (In most cases this is a run-animation). Setting this to true should also set Moving to true.
        public static int moving = Animator.StringToHash("Moving");//For a move-like type of which there is an extra animation for when the player is being blocked i.e. it has no velocity.

        public static int swimming = Animator.StringToHash("Swimming");//For any movement type (even without velocity) when the player is submerged in water.

        public static int attack = Animator.StringToHash("Attack");//The player should start his attack-animation.
        public static int breakAttack = Animator.StringToHash("BreakAttack");//The player should stop his attack-animation.

        public static int farAttack = Animator.StringToHash("FarAttack");//The player should start his far attack-animation.
        public static int breakFarAttack = Animator.StringToHash("BreakFarAttack");//The player should stop his far attack-animation.

        public static int throws = Animator.StringToHash("Throw");//The player should start his throw-animation.
        public static int breakThrow = Animator.StringToHash("BreakThrow");//The player should stop his throw-animation.

        public static int attacked = Animator.StringToHash("Attacked");//The player has been attacked.
        public static int farAttacked = Animator.StringToHash("FarAttacked");//The player has been attacked from far.

        public static int hardness = Animator.StringToHash("Hardness");//The hardness of an attack affecting the player

        public static int jump = Animator.StringToHash("Jump");//The player should start his jump-animation. This is used because most jump-animations last very short, such that it would look stupid to play a different animations when landing, so this event is just used for starting the jump-animation.

        public static int targeting = Animator.StringToHash("Targeting");//The player can collect coins or enemies currently

        public static int killed = Animator.StringToHash("Killed");//The player will die very shortly, but not necessarily play his death-animation.
        public static int dead = Animator.StringToHash("Dead");//The player will die very shortly, or is already dead.

        public static int threat = Animator.StringToHash("EnterThreaten");//The player enters the threaten animation
        public static int breakThreat = Animator.StringToHash("ExitThreaten");//The player leaves the threaten animation
    }
    #endregion
    #region Threat
    /// <summary>
    /// Writes to parameters missing from animatorParameters are dropped instead of reaching the
    /// Animator.
    /// </summary>
    private void SetTrigger(int parameter)
    {
        if (animatorParameters.Contains(parameter))
            animator.SetTrigger(parameter);
    }
    /// <summary>
    /// With resetOnRelease off, a start trigger stays set after release and can still fire later.
    /// </summary>
    private void ResetTrigger(int parameter)
    {
        if (animatorParameters.Contains(parameter))
            if (resetOnRelease)
                animator.ResetTrigger(parameter);
    }
    private void SetBool(int parameter, bool value)
    {
        if (animatorParameters.Contains(parameter))
            animator.SetBool(parameter, value);
    }
    private void SetInt(int parameter, int value)
    {
        if (animatorParameters.Contains(parameter))
            animator.SetInteger(parameter, value);
    }

    /// <summary>
    /// Each start/end pair sets one trigger and clears its opposite, so a stale trigger from a
    /// quick press and release cannot play after the other.
    /// </summary>
    protected virtual void OnThreatStart()
    {
        SetTrigger(Parameters.threat);
        ResetTrigger(Parameters.breakThreat);
    }
    protected virtual void OnThreatEnd()
    {
        ResetTrigger(Parameters.threat);
        SetTrigger(Parameters.breakThreat);
    }
    #endregion
    #region Attack
    protected virtual void OnAttackStart()
    {
        SetTrigger(Parameters.attack);
        ResetTrigger(Parameters.breakAttack);
    }
    protected virtual void OnAttackEnd()
    {
        ResetTrigger(Parameters.attack);
        SetTrigger(Parameters.breakAttack);
    }
    #endregion
    #region Far Attack
    protected virtual void OnFarAttackStart()
    {
        SetTrigger(Parameters.farAttack);
        ResetTrigger(Parameters.breakFarAttack);
    }
    protected virtual void OnFarAttackEnd()
    {
        ResetTrigger(Parameters.farAttack);
        SetTrigger(Parameters.breakFarAttack);
    }
    #endregion
    #region Throw
    protected virtual void OnThrowStart()
    {
        SetTrigger(Parameters.throws);
        ResetTrigger(Parameters.breakThrow);
    }
    protected virtual void OnThrowEnd()
    {
        ResetTrigger(Parameters.throws);
        SetTrigger(Parameters.breakThrow);
    }
    #endregion
    #region Jump
    void OnJumpStart()
    {
        SetTrigger(Parameters.jump);
    }

    void OnJumpEnd()
    {
        ResetTrigger(Parameters.jump);
    }
    #endregion

    /// <summary>
    /// Handlers are attached here and replaced with null in OnDisable; both lists must cover the
    /// same actions.
    /// </summary>
    protected void OnEnable()
    {
        // animatorStartSpeed is reapplied on every enable.
        animator.speed = animatorStartSpeed;

        SwitchAttackAction(OnAttackStart, OnAttackEnd);
        SwitchThreatAction(OnThreatStart, OnThreatEnd);
        SwitchFarAttackAction(OnFarAttackStart, OnFarAttackEnd);
        SwitchThrowAction(OnThrowStart, OnThrowEnd);
        SwitchJumpAction(OnJumpStart, OnJumpEnd);
    }
    protected void OnDisable()
    {
        SwitchThreatAction(null, null);
        SwitchAttackAction(null, null);
        SwitchFarAttackAction(null, null);
        SwitchThrowAction(null, null);
        SwitchJumpAction(null, null);
    }
    #region Animation Events
    protected virtual void Update()
    {
        // True only in the fixed step where fixed time crosses into the second half of a 0.2 s
        // window, e.g. at 0.08 with a 0.02 step. This re-enables the ground check about five times
        // a second.
        if (Time.fixedTime % 0.2f < 0.1f && (Time.fixedTime + Time.fixedDeltaTime) % 0.2f >= 0.1f)
            skipGroundcheck = false;

        SetBool(Parameters.grounded, isGrounded);
        //--------------------------------------
        SetBool(Parameters.moving, moveInput);
        //--------------------------------------
        SetBool(Parameters.targeting, target);

        // Swimming stays true while submerged, even without velocity.
        if (body.swimming)
            SetBool(Parameters.swimming, true);
        else SetBool(Parameters.swimming, isSunken);
    }
    /// <summary>
    /// Gravity is turned back on so the body falls while the death state plays.
    /// </summary>
    protected sealed override void OnKilled()
    {
        body.useGravity = true;
        SetTrigger(Parameters.killed);
        SetBool(Parameters.dead, true);
    }
    #endregion
    #region Damage
    /// <summary>
    /// Base damage handling runs first. Hardness is written in the same call as the trigger, so the
    /// transition sees both.
    /// </summary>
    protected override void OnDamage(Entity attacker, Attacker.Data data)
    {
        base.OnDamage(attacker, data);
        SetTrigger(Parameters.attacked);
        SetInt(Parameters.hardness, data.hardness);
    }
    #endregion
    /// <summary>
    /// The order matters. The moving player is set up first, then the Animator is looked up from
    /// the offset transform if none was assigned. Parameters are cached before subclass init runs.
    /// </summary>
    protected sealed override void InitPlayer()
    {
        InitializeMovingPlayer();
        if(!animator)
        {
            animator = _offsetTransform.GetComponentInParent<Animator>();
        }

        // Cached once; a controller assigned later is still checked against this set.
        foreach (AnimatorControllerParameter p in animator.parameters)
        {
            animatorParameters.Add(p.nameHash);
        }
        InitAnimatedPlayer();
    }
    protected virtual void InitAnimatedPlayer() { }//you can use this to initialize, always use {NameOfScript}Init which is protected so that you cannot accidently override the standard animation stuff
    protected void FixedUpdate()
    {
        UpdateDevices();

        // Kept before the check overwrites currentGroundData, so ground actions can compare the
        // old ground with the new one.
        PlayerUtilities.GroundData oldGround = currentGroundData;//the ground of the frame before this frame (this was the ground function last fixedUpdate afterwards it is overridden)

        // Ground check with radius 0.2 at center. While skipGroundcheck is set it is skipped,
        // until Update clears the flag in the next 0.2 s window.
        MovingPlayerGroundUpdates(center.position, 0.2f, groundCheckDistance, skipGroundcheck);
        //1. groundCheck for better ground update handling

        //by overriding DefaultMovementUpdate() you can do stuff in between grounded update and ground function (let's say you want to add some fancy force/ start a gliding timer or something but DefaultMovementUpdate() disturbs it)
        if (currentGroundData != null) skipGroundcheck = true;
        // Runs between the ground check and the ground actions.
        DefaultMovementUpdate();

        MovingPlayerGroundActions(oldGround);//2. ground update based on ground check
    }
}
