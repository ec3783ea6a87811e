/*
 * Runs a legged enemy that moves from idle to detected to locked onto a target, then stuns a
 * scanned Walker and throws after a delay. Each stage widens the detection sphere (6, then 12,
 * then 20). A polling coroutine calls Reset once the target is gone, which restores the radius,
 * the flags and the normal speed. Update turns on damage-stage visuals from the remaining lives
 * and keeps the stun animation and stars in step with isStunned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public sealed class LeggedTVEnemy : AnimatedPlayer
{
	[SerializeField]
	private PlayerUtilities.Speed _speed;
	[SerializeField]
    private PlayerUtilities.Speed chaseSpeed;

    private Coroutine resetting;
    private Coroutine attackTime;

    #region Radii
    /// <summary>
    /// Reset, Detected and Locked write these values to sphereDetectionCollider.radius, so the
    /// sphere grows as the enemy gets more alert.
    /// </summary>
    private int radiusBeforeDetection = 6;
    private int radiusAfterDetection = 12;
    private int radiusAfterPlayerLock = 20;
    #endregion
    #region Trigger
    private bool isTargetLocked, isTargetDetected;
	#endregion

	#region Effects
	[SerializeField]
    private float stunDuration = 2.5f;
    #endregion

    #region Events

    [SerializeField]
    private UltEvent onTarget;
	[SerializeField]
	private UltEvent onLock;
	[SerializeField]
	private UltEvent onDamage;
	[SerializeField]
    private UltEvent onDetected;
	[SerializeField]
	private UltEvent onAttack;
	[SerializeField]
	private UltEvent onThrow;
	[SerializeField]
	private UltEvent onBlink;

	[SerializeField]
	private GameObject detectedVisuals;
	[SerializeField]
	private GameObject lockedVisuals;
	[SerializeField]
	private GameObject jumpVisuals;

	[SerializeField]
	private SphereCollider sphereDetectionCollider;
	[SerializeField]
	private GameObject stunStars;

    [SerializeField]
    private GameObject firstStageDamageEffects;
	[SerializeField]
	private GameObject secondStageDamageEffect;
	[SerializeField]
	private GameObject hurtbox;

	#endregion

	#region LogicVariables
	private bool canBlink = true;
	private bool _isPlayerHit;
	/// <summary>
	/// The speed is swapped only when the value actually changes. Callers still push the new value
	/// into the animator's "PlayerHit" bool themselves.
	/// </summary>
	private bool isPlayerHit
	{
		get => _isPlayerHit;
		set
		{
			if (_isPlayerHit == value) return;

			_isPlayerHit = value;
			speed = isPlayerHit ? chaseSpeed : _speed;
		}
	}

	#endregion

	#region overrides

	protected sealed override void InitAnimatedPlayer()
	{
		speed = _speed;
	}

    private void Start()
    {
        Reset();
    }

    protected sealed override void Update()
    {
		base.Update();

        // These thresholds use integer division. With maxLives = 10, 10/4 = 2, so the stages start
        // at 6, 4 and 2 lives rather than 7.5, 5 and 2.5.
        if (damageable.currentLives <= damageable.maxLives / 4 * 3)
            firstStageDamageEffects.SetActive(true);

        if (damageable.currentLives <= damageable.maxLives / 4 * 2)
        {
            firstStageDamageEffects.SetActive(false);
			secondStageDamageEffect.SetActive(true);
        }

        if (damageable.currentLives <= damageable.maxLives / 4)
        {

            // Blinking clears canBlink for 0.5 s. At low health a new blink can therefore start at
            // most once every half second.
            if (canBlink)
            {
				StartCoroutine(Blinking());
            }
        }

		animator.SetBool("Stunned", isStunned);
		stunStars.SetActive(isStunned);

		// Detected sets isTargetDetected, so this fires once per detection until Reset clears both
		// flags.
		if (target && !isTargetLocked && !isTargetDetected)
		{
			Detected();
		}
    }

	private IEnumerator ShowDetectedVisuals()
	{
		detectedVisuals.SetActive(true);
		yield return new WaitForSeconds(1);
		detectedVisuals.SetActive(false);
	}

	private IEnumerator ShowLockedVisuals()
	{
		lockedVisuals.SetActive(true);
		detectedVisuals.SetActive(false);
		jumpVisuals.SetActive(true);
		onTarget.Invoke();

		yield return new WaitForSeconds(1);
		lockedVisuals.SetActive(false);
		jumpVisuals.SetActive(false);
	}

	public void StartLockedVisuals()
	{
		StartCoroutine(ShowLockedVisuals());
	}

	private void Detected()
	{
		onDetected.Invoke();
		isTargetDetected = true;
		sphereDetectionCollider.radius = radiusAfterDetection;
		StartCoroutine(ShowDetectedVisuals());
		// The null check keeps a single polling coroutine alive. Reset sets the field back to null
		// when that coroutine finishes.
		if (resetting == null) resetting = StartCoroutine(Resetting());
	}

	/// <summary>
	/// This sets both flags, so Update no longer falls into the Detected branch while the lock
	/// holds.
	/// </summary>
	private void Locked(Entity player)
	{
		sphereDetectionCollider.radius = radiusAfterPlayerLock;
		target = player;
		isTargetLocked = true;
		isTargetDetected = true;
		onLock.Invoke();
		animator.SetTrigger("TargetLockedTrigger");
		if (resetting == null) resetting = StartCoroutine(Resetting());
	}

	private void Reset()
	{
		isPlayerHit = false;
		animator.SetBool("PlayerHit", isPlayerHit);
		sphereDetectionCollider.radius = radiusBeforeDetection;
		isTargetLocked = false;
		isTargetDetected = false;
		resetting = null;
    }

	protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
	{
		if (dead) return;
		base.OnDamage(attacker, data);
		onDamage.Invoke();
        isPlayerHit = false;
		animator.SetBool("PlayerHit", isPlayerHit);
        // The stun is applied only if the enemy is not already stunned.
        if (!isStunned) Stun(1);

		// Only a Walker attacker triggers a lock, and only if no lock exists yet.
		if (attacker is Walker && !isTargetLocked)
		{
			Locked(attacker);
		}

		// dead is checked again because base.OnDamage can change it during this hit.
		if (dead)
		{
			hurtbox.SetActive(false);
			stunStars.SetActive(false);
		}
	}

	protected sealed override void OnAttackStart()
	{
		base.OnAttackStart();
		if (!isTargetLocked)
		{
			Locked(target);
		}

        onAttack.Invoke();
        isPlayerHit = false;
        animator.SetBool("PlayerHit", isPlayerHit);
	}

	protected sealed override void OnThrowStart()
	{
		base.OnThrowStart();
		onThrow.Invoke();
	}
    #endregion

    private IEnumerator Blinking()
    {
		canBlink = false;
        StartCoroutine(PlayerUtilities.AttackedColor(this));
		onBlink.Invoke();
        yield return new WaitForSeconds(0.5f);
        canBlink = true;
    }

	/// <summary>
	/// Checks the target once per frame and ends after calling Reset once the target is gone.
	/// </summary>
	private IEnumerator Resetting()
	{
		while (true)
		{
			if (!target)
			{
				Reset();
				yield break;
			}

			yield return null;
		}
	}

	public void OnPlayerScanned(Player player)
	{
		if (!(player is Walker)) return;

		if (!isTargetLocked)
		{
			Locked(player);
		}

		// isPlayerHit becomes true only if the stun succeeds, which switches movement to
		// chaseSpeed.
		if (player.Stun(stunDuration))
		{
			isPlayerHit = true;
			animator.SetBool("PlayerHit", isPlayerHit);
		}

        // Each scan stops any running timer and starts a new one, so the throw happens 2 s after
        // the latest scan.
        if (attackTime == null)
        {
            attackTime = StartCoroutine(AttackTime());
        }
        else
        {
            StopCoroutine(attackTime);
            attackTime = StartCoroutine(AttackTime());
        }
	}

    /// <summary>
    /// After 2 s this calls Reset, which drops the lock and restores the normal speed, and then
    /// starts the throw.
    /// </summary>
    private IEnumerator AttackTime()
    {
        Debug.Log("StartTime");
        yield return new WaitForSeconds(2);
        Debug.Log("Test");
        Reset();
        attackTime = null;
        OnThrowStart();
    }
}
