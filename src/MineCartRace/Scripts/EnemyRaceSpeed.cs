/*
 * Drives an enemy animator's "speed" parameter from the ground below it and from timed boosts.
 * Each physics step casts down from checkTransform, falling back to the default ground settings
 * when nothing is found. It then runs a state machine on timer: zero means normal ground speed,
 * positive means a boost is running, and negative means easing back down. Boost starts the
 * positive phase and the particles, and the slow-down phase ends them.
 */
using UltEvents;
using UnityEngine;

public sealed class EnemyRaceSpeed : MonoBehaviour
{
    [SerializeField] private ParticleSystem boostParticles;
    [SerializeField] private Transform checkTransform;
    [SerializeField] private UltEvent boostStartEvent;
    [SerializeField] private UltEvent boostEndEvent;
    
    private Animator animator;
    private float timer;
    private float boostSpeed;
    private int collisionLayerMask;
    private GroundOptions currentGroundOptions;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        collisionLayerMask = Utilities.GetColissionLayerMask(gameObject);
    }

    private void FixedUpdate()
    {
        PlayerUtilities.GroundCheckResult groundCheckResult =
            PlayerUtilities.GroundCheck(0.5f, 1f, checkTransform.position, Vector3.down,
                collisionLayerMask, (hit => hit.transform.IsChildOf(transform)), false);
        if (groundCheckResult != null)
        {
            currentGroundOptions = groundCheckResult.options;
        }
        else
        {
            currentGroundOptions = PlayerInfo.settings.defaultGround;
        }

        float tempGroundSpeed = animator.GetFloat("speed");

        // Example: Boost(1, 2.5) with a 0.02 step counts timer down for about 50 steps. Once timer
        // drops below zero, the last branch lowers speed by 1.25 per second, so 2.5 falls under 1
        // after about 1.2 seconds.
        if (timer == 0)
        {
            SetAnimationSpeed(currentGroundOptions.speed);
        }
        else if (timer > 0)
        {
            timer -= Time.fixedDeltaTime;
            SetBoostSpeedOnGround(tempGroundSpeed);
        }
        else
        {
            float slowDownSpeed = 1.25f;
            SetAnimationSpeed(tempGroundSpeed - slowDownSpeed * Time.fixedDeltaTime);

            // The check uses the speed read before this step's reduction, then snaps to 1 and ends
            // the particles.
            if (tempGroundSpeed < 1f)
            {
                timer = 0;
                SetAnimationSpeed(1f);
                StopParticles();
            }
            else
            {
                // Keeping timer negative holds the next step in the slow-down branch.
                timer = -1;
            }
        }
    }
    
    public void Boost(float duration, float speed)
    {
        timer = duration;
        boostSpeed = speed;
        SetAnimationSpeed(speed);
        PlayParticles();
    }

    public void StopParticles()
    {
        if (boostParticles)
        {
            boostParticles.Stop();
            boostEndEvent.Invoke();
        }
    }

    private void PlayParticles()
    {
        if (boostParticles)
        {
            boostParticles.Play();
            boostStartEvent.Invoke();
        }
    }
    
    private void SetAnimationSpeed(float animationSpeed)
    {
        animator.SetFloat("speed", animationSpeed);
    }

    /// <summary>
    /// Water scales ground speed by the boost factor. Mud drops straight to ground speed and ends
    /// the particles. Any other ground type keeps the speed that Boost set.
    /// </summary>
    private void SetBoostSpeedOnGround(float currentSpeed)
    {
        switch (currentGroundOptions.groundType)
        {
            case GroundOptions.GroundType.Water:
                animator.SetFloat("speed", currentGroundOptions.speed * boostSpeed);
                break;
            
            case GroundOptions.GroundType.Mud:
                animator.SetFloat("speed", currentGroundOptions.speed);
                StopParticles();
                break;
        }
    }
}
