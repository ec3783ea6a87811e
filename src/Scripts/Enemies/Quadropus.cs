/*
 * Runs an enemy that holds a ball at a hand offset and throws it. SetThrowable readies a ball as a
 * kinematic child, and ThrowIn releases it and schedules a respawn when one is configured. A hit
 * while holding a ball stuns the enemy and throws the ball. A hit with no ball held kills it.
 * Update resets the threatening pose and movement whenever the target is gone.
 */
using UltEvents;
using UnityEngine;

public sealed class Quadropus : AnimatedPlayer
{
    [SerializeField] private PlayerUtilities.Speed _speed;
    [SerializeField] private float speedFactor = 0.05f;
    [SerializeField] private float largeScale = 1f;
    private QuadropusBall attackBall;
    [SerializeField] private QuadropusBall throwable;
    [SerializeField] private Transform throwableParent;
    [SerializeField] private Vector3 throwableOffset;
    [SerializeField] private float throwableRespawnDuration;
    [SerializeField] private Vector2 throwKnockback;
    [SerializeField] private UltEvent onBallHit, onThrow, onAttack, onDamage, onDeath;
    private bool isTriggered;

    public void SetThrowable()
    {
        if (dead) return;

        animator.SetBool("Throwable", true);

        if (!throwable) return;
        
        // A throwable whose scene has no name is treated as an asset and instantiated under the
        // parent. A scene instance is moved there and reused.
        if (throwable.gameObject.scene.name == null)
        {
             attackBall = Instantiate(throwable, throwableParent);
        }
        else
        {
            attackBall = throwable;
            attackBall.transform.SetParent(throwableParent);
        }
        attackBall.transform.localPosition = throwableOffset;

        // Kinematic with no gravity, so the ball follows the hand until it is thrown.
        attackBall.rigidbody.isKinematic = true;
        attackBall.rigidbody.useGravity = false;
    }

    [SerializeField] private GameObject stunStars;

    private void Update()
    {
        base.Update();

        stunStars.SetActive(isStunned);

        if (!target)
        {
            // Clears the target and resumes moving on every frame that no target is set.
            Reset();
        }
    }

    protected sealed override void InitAnimatedPlayer()
    {
        if (throwable) SetThrowable();
        speed = _speed;
    }

    public void ThrowAction()
    {
        // Does nothing when no ball is held, for example between a throw and its respawn.
        if (!attackBall) return;

        var dir = target ? target.center.position - attackBall.transform.position : transform.forward;
        ThrowIn(dir);
    }

    public void LookAtPlayer()
    {
        if (target)
        {
            gameObject.transform.LookAt(new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z));
        }
    }

    public void ThrowIn(Vector3 dir)
    {
        animator.SetBool("Throwable", false);
        attackBall.Throw(speedFactor, largeScale);
        // Cleared so the ball is not thrown twice and the next hit counts as unprotected.
        attackBall = null;

        onBallHit?.Invoke();

        if (throwableRespawnDuration > 0f)
        {
            // Called by name, so renaming SetThrowable would silently stop respawns. No respawn
            // happens when the duration is zero or negative.
            Invoke("SetThrowable", throwableRespawnDuration);
        }
    }

    protected sealed override void OnThrowStart()
    {
        base.OnThrowStart();
        onThrow?.Invoke();
    }

    protected sealed override void OnAttackStart()
    {
        base.OnAttackStart();
        onAttack?.Invoke();
    }

    protected sealed override void OnDamage(Entity attackerEntity, Attacker.Data data)
    {
        if (dead) return;

        base.OnDamage(attackerEntity, data);

        // Holding a ball acts as a shield: the hit only stuns for half a second and throws the
        // ball. The first hit without a ball kills.
        if (attackBall)
        {
            if (isStunned == false)
            {
                Stun(0.5f);
            }

            onDamage?.Invoke();
            var dir = (center.position - attackerEntity.center.position).normalized * 5f;
            ThrowIn(dir);
        }
        else
        {
            onDeath?.Invoke();
            Kill();
        }
    }

    private void Reset()
    {
        if (isTriggered)
        {
            // The exit trigger is only sent if the threaten pose was entered.
            animator.SetTrigger("ExitThreaten");
        }

        isTriggered = false;

        ContinueMoving();

        target = null;
    }
}
