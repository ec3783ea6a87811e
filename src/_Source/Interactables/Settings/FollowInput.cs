/*
 * Controller that chases the Player's target and runs jump, throw, attack and far-attack actions
 * within distance bands, each with its own cooldown. OnPlayerUpdate reports target presence
 * changes through Threat and passes control to nextInput when there is no target. Otherwise it
 * checks the four bands against the distance to the target's center, in order, and writes
 * absoluteMovement toward the target.
 */
using UnityEngine;

/// <summary>
/// Follows a target and starts actions on a certain distance.
/// </summary>
public sealed class FollowInput : Controller
{
    public float speedFactor { get; set; } = 1;
    [SerializeField] private float speed = 1;
    public float attackDistanceNear;
    public float attackDistanceFar;
    public float attackPause;
    public float farAttackDistanceNear;
    public float farAttackDistanceFar;
    public float farAttackPause;
    public float throwDistanceNear;
    public float throwDistanceFar;
    public float throwPause;
    public float jumpDistanceNear;
    public float jumpDistanceFar;
    public float jumpPause;
    private bool inAttackRange;
    private bool inFarAttackRange;
    private bool inThrowRange;
    private bool inJumpRange;
    private bool threat;
    private float attackStart;
    private float farAttackStart;
    private float throwStart;
    private float jumpStart;
    private float threatStart;
    private delegate void ActionType(bool start);
    [SerializeField] private bool followBlockedPlayer = false;

    /// <summary>
    /// Only starts are rate limited: after a start at time 10 with pause 2, further starts are
    /// rejected until fixed time passes 12. Stops always go through.
    /// </summary>
    private void Action(bool start, ref float startTime, float pauseTime, ActionType action)
    {
        if (start)
        {
            if (startTime + pauseTime < Time.fixedTime)
                startTime = Time.fixedTime;
            else
                return;
        }
        action(start);
    }

    private void TryAction(float distance, float distanceNear, float distanceFar, ref bool inRange, ref float startTime, float pauseTime, ActionType action)
    {
        // Both ends of the band are inclusive. Inside the band the action is started on every
        // frame the pause allows, and on the frame the distance leaves it the action is called
        // once with false. Nothing is called while it stays outside.
        bool isInRange = distance >= distanceNear && distance <= distanceFar;
        // If inAttack and isInAttackRange or inAttack and notInAttackRange (first try), try an attack
        if (inRange || isInRange)
        {
            inRange = isInRange;
            Action(inRange, ref startTime, pauseTime, action);
        }
    }

    private void ThreatAction(Player player)
    {
        // Only call when there is actually new info
        if (player.target == threat)
            return;
        player.Threat(player.target);
        threat = player.target;
    }

    protected sealed override void OnPlayerUpdate(Player player)
    {
        ThreatAction(player);
        if (!player.target)
        {
            // If nextInput is not set, the update does nothing more.
            if (nextInput)
            {
                nextInput.UpdatePlayer(player);
            }
            return;
        }

        if (!followBlockedPlayer && PlayerInfo.blocked)
        {
            player.absoluteMovement = Vector3.zero;
            return;
        }

        Vector3 distanceVector = player.target.center.position - transform.position;
        float distance = distanceVector.magnitude;
        // At distance 0 this vector is not finite, but the move below then takes distanceVector
        // whenever currentSpeed is non-negative.
        Vector3 normalized = distanceVector / distance;

        // The bands are checked in this fixed order every frame, so overlapping bands can fire
        // several actions on one frame.
        TryAction(distance, jumpDistanceNear, jumpDistanceFar, ref inJumpRange, ref jumpStart, jumpPause, player.Jump);
        TryAction(distance, throwDistanceNear, throwDistanceFar, ref inThrowRange, ref throwStart, throwPause, player.Throw);
        TryAction(distance, attackDistanceNear, attackDistanceFar, ref inAttackRange, ref attackStart, attackPause, player.Attack);
        TryAction(distance, farAttackDistanceNear, farAttackDistanceFar, ref inFarAttackRange, ref farAttackStart, farAttackPause, player.FarAttack);

        float currentSpeed = speed * speedFactor;
        // Speed 1 with factor 2 gives a step of 2. A target 5 away moves 2 along the direction,
        // and one 1.5 away moves the full 1.5, with no overshoot.
        player.absoluteMovement = currentSpeed >= distance ? distanceVector : normalized * currentSpeed;
    }
}
