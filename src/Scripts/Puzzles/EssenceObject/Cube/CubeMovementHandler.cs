/*
 * Runs a floating cube's movement states in FixedUpdate: normal wave motion, one-shot animations
 * that may pause path following, and a final roll along its path. When the path follower disables
 * itself at the end, the cube stops, raises solvedEvent, resets its pose, hides the splash,
 * switches colliders on the parts and goes idle. Wave mover, animator and path follower are found
 * in Awake, the smooth follower only when no plain one exists.
 */
using UnityEngine;
using UltEvents;

/// <summary> Handles the movement of the cube. </summary>
public class CubeMovementHandler : MonoBehaviour
{
    [SerializeField]
    protected GameObject waterSplashSprite;

    [SerializeField] public float finalMovementSpeed = 2f;

    [SerializeField]
    private CubeParts partList;
    [SerializeField]
    private UltEvent startSolveEvent, solvedEvent;
    
    protected CubeWaveMovement cubeWaver;
    protected SimpleFollowWaypoints pathFollower;
    protected SimpleFollowWaypointsSmooth smoothPathFollower;
    protected Animator anim;
    protected Splash waterSplash;
    private CubeColorChanger cube;

    /// <summary> The different movement states of the cube. </summary>
    protected enum MovementState
    {
        NormalMovement,
        PlayingAnimation,
        FinalMovement,
        IdlePhase
    }

    /// <summary>
    /// Starts at NormalMovement, the first enum value, so animations can be started right away.
    /// </summary>
    protected MovementState state;

    /// <summary>
    /// Set while an animation that forbids movement plays, so FixedUpdate keeps the wave mover off
    /// until it ends.
    /// </summary>
    private bool stopMovement;

    private void Awake()
    {
        cubeWaver = GetComponentInParent<CubeWaveMovement>();
        anim = GetComponent<Animator>();

        pathFollower = GetComponentInParent<SimpleFollowWaypoints>();
        // Only one follower is kept: the smooth one is looked up only when no plain
        // SimpleFollowWaypoints is found.
        if(!pathFollower)
            smoothPathFollower = GetComponentInParent<SimpleFollowWaypointsSmooth>();
        cube = GetComponentInChildren<CubeColorChanger>();
        
        waterSplash = waterSplashSprite.GetComponent<Splash>();
    }

    private void FixedUpdate()
    {
        switch (state)
        {
            case MovementState.NormalMovement:
                // Re-enabled on every step, so wave motion comes back as soon as an animation
                // ends.
                cubeWaver.enabled = true;
                break;

            case MovementState.PlayingAnimation:
                // Leaves the animation once layer 0 reaches the clip's end, which also resumes the
                // path follower.
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    ExitAnimation();
                }

                if (stopMovement)
                {
                    cubeWaver.enabled = false;
                }

                break;
            
            case MovementState.FinalMovement:
                cubeWaver.enabled = true;
                cubeWaver.Roll();
                // With a smooth follower the splash follows its speed on every step, and the end
                // of the path is detected by the follower disabling itself.
                if ((bool) smoothPathFollower)
                {
                    waterSplash.Scale(smoothPathFollower.speed);
                    if (!smoothPathFollower.enabled)
                    {
                        cubeWaver.enabled = false;
                        solvedEvent.Invoke();
                        cubeWaver.ResetTransform();
                        transform.localRotation = Quaternion.identity;
                        SetPartsActiveState();
                        state = MovementState.IdlePhase;
                    }
                }

                else if (!pathFollower.enabled)
                {
                    waterSplash.Scale(pathFollower.speed);
                    cubeWaver.enabled = false;
                    solvedEvent.Invoke();
                    cubeWaver.ResetTransform();
                    transform.localRotation = Quaternion.identity;
                    SetPartsActiveState();
                    state = MovementState.IdlePhase;
                }
                break;
        }
    }

    /// <summary>
    /// Replaces any current state with FinalMovement; since StartAnimation acts only from
    /// NormalMovement, later animation requests are then ignored.
    /// </summary>
    public virtual void InitializeFinalMove()
    {
        startSolveEvent.Invoke();
        cubeWaver.ResetTransform();
        state = MovementState.FinalMovement;
    }

    public void StartAnimation(string name, bool moveAllowed)
    {
        // Requests during an animation, the final move or the idle phase are dropped instead of
        // queued.
        if (state != MovementState.NormalMovement)
            return;
        
        AdjustMovementSettings(moveAllowed);
        SetUpAnimation(name);
    }

    private void ExitAnimation()
    {
        state = MovementState.NormalMovement;
        stopMovement = false;
        // Resumes the path follower that AdjustMovementSettings paused for animations that forbid
        // movement.
        pathFollower.Unpause();
    }

    private void SetPartsActiveState()
    {
        waterSplashSprite.SetActive(false);
        partList.SetColliders();
    }

    private void AdjustMovementSettings(bool moveAllowed)
    {
        stopMovement = !moveAllowed;

        // When movement is forbidden the wave offset is reset and the path paused, so the
        // animation plays from a still pose.
        if (!moveAllowed)
        {
            cubeWaver.ResetTransform();
            pathFollower.Pause();
        }
    }

    private void SetUpAnimation(string name)
    {
        anim.Play(name);
        state = MovementState.PlayingAnimation;
    }
}
