/*
 * Runs an enemy that moves only by hops. Its forward speed is zero on the ground and jumpSpeed in
 * the air, and its jump and attack actions apply an impulse while playing a material animation.
 * OnEnable binds the two actions and OnDisable unbinds them. FixedUpdate reads devices, updates
 * ground state, moves the enemy, and then runs ground actions with the ground data from before
 * this step.
 */
using UnityEngine;

public sealed class Blob : MovingPlayer
{
    #region Physics
    [SerializeField]
    private float turnSpeed = 1f;
    [SerializeField]
    private float jumpSpeed = 4f;
	#endregion

	#region Visuals
	[SerializeField]
    private MaterialAnimator animator;
    [SerializeField]
    private MaterialAnimator.Data idle;
    [SerializeField]
    private MaterialAnimator.Data attack;
    [SerializeField]
    private MaterialAnimator.Data death;
	#endregion

	#region callbacks
	private void Start()
    {
        if (enabled)
        {
            animator.Play(idle);
        }
    }

    private void OnEnable()
    {
        animator.Play(idle);

        SwitchJumpAction(OnJumpStart, null);
        SwitchAttackAction(OnAttackStart, null);
    }

    private void OnDisable()
    {
        SwitchJumpAction(null, null);
        SwitchAttackAction(null, null);
    }

    #endregion

    #region overrides
    protected sealed override Transform offsetTransform => animator.transform;

    protected sealed override void OnChangeGrounded(bool isGrounded)
    {
        // Forward speed is 0 when grounded and jumpSpeed while airborne, so horizontal motion only
        // happens during a hop.
        speed.SetMove(isGrounded ? 0 : jumpSpeed);
    }

    protected sealed override void InitPlayer()
    {
        InitializeMovingPlayer();
        speed = new PlayerUtilities.Speed(0, turnSpeed);
    }

    #endregion

    #region logic

    public void Step(Vector3 direction, MaterialAnimator.Data next)
    {
        // Steps are ignored while airborne or dead, so a second impulse cannot be added mid-air.
        if (!isGrounded)
        {
            return;
        }

        if (dead)
        {
            return;
        }

        body.Accelerate(direction);
        animator.Play(next);
    }

    private void OnJumpStart()
    {
        Step(transform.up * 12f, idle);
    }

    private void OnAttackStart()
    {
        Step(transform.forward * 8f + transform.up * 8f, attack);
    }

    /// <summary>
    /// Any damage kills the blob at once, and the base damage handling is not called.
    /// </summary>
    protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
    {
        dead = true;
        animator.Play(death);
    }

	#endregion

	#region system updates
	private void FixedUpdate()
    {
        UpdateDevices();

        // The cache holds the ground data from before MovingPlayerGroundUpdates replaces it, and
        // MovingPlayerGroundActions receives that earlier state.
        var cache = currentGroundData;
        MovingPlayerGroundUpdates();

        DefaultMovementUpdate();

        MovingPlayerGroundActions(cache);
	}

	#endregion
}
