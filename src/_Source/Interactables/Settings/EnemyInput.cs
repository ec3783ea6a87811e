/*
 * Controller that moves an enemy Player toward one target point after another and chases its
 * target when one is set. The points come from waypoints, from random points around its origin, or
 * from Catmull-Rom samples through them. Init runs on the first OnPlayerUpdate and builds
 * targetPositions and, for curves, calculatedPoints. NextTarget then hands out successive points
 * using the shared index and catmullIndex cursors. OnPlayerUpdate flattens the offset to the
 * current point, optionally projects it onto the line through the first two positions, and writes
 * absoluteMovement for kinematic bodies.
 */
using UnityEngine;

/// <summary>
/// Makes player follow a path between targets.
/// </summary>
[RequireComponent(typeof(Rigidbody), typeof(AnimatedPlayer))]
public sealed class EnemyInput : Controller
{
    [SerializeField] private Transform[] targets = null;
    [SerializeField] private float movementRadius;
    [SerializeField] private float speed;
    [SerializeField] private float followSpeed;
    [SerializeField] private float fleeSpeed;
    [SerializeField] private bool walkCurves = false;
    [SerializeField] private bool nextTargetRandom = false;
    [SerializeField] private bool targetPointsRandom = false;
    [SerializeField] private bool isAfraid = false;
    [SerializeField] private bool moveOnLine = false;
    [SerializeField] private readonly uint accuracy = 4;
    private Vector3[] targetPositions;
    private Vector3 currentTarget;
    private int index;
    private int catmullIndex;
    private System.Collections.Generic.List<Vector3> calculatedPoints = new System.Collections.Generic.List<Vector3>();
    [SerializeField] private float alpha = 0.5f;
    private bool isJumping;
    private bool inited;

    private void Init(Player player)
    {
        // Random mode keeps four control points, the origin and three random ones, with index 1
        // passed to the curve builder. Waypoint mode reads every target Transform once.
        if (targetPointsRandom)
        {
            index = 1;
            targetPositions = new Vector3[4];
            targetPositions[0] = player.origin;
            for (int posIndex = 1; posIndex < targetPositions.Length; posIndex++)
            {
                targetPositions[posIndex] = RandomPosInCircle(player);
            }
            if (walkCurves)
            {
                calculatedPoints = Utilities.FillCatmullRom(targetPositions, index, accuracy, alpha);
            }
        }
        else
        {
            targetPositions = new Vector3[targets.Length];

            for (int targetIndex = 0; targetIndex < targets.Length; targetIndex++)
            {
                targetPositions[targetIndex] = targets[targetIndex].position;
            }
            if (walkCurves)
            {
                index = 0;
                while(index< targets.Length)
                {
                    // Appends the samples for every index into one list, so index ends equal to
                    // targets.Length.
                    calculatedPoints.AddRange(Utilities.FillCatmullRom(targetPositions, index, accuracy, alpha));
                    index++;
                }
            }
        }
        if (moveOnLine)
        {
            // Needs at least two positions. The player is turned about Y by angle - 90 degrees;
            // for example, an angle of 30 between the line and forward gives difference 60 and a
            // turn of -60.
            float angle = Vector2.Angle(new Vector2(targetPositions[1].x - targetPositions[0].x, targetPositions[1].z - targetPositions[0].z), new Vector2(player.transform.forward.x, player.transform.forward.z));
            float difference = 90 - angle;
            player.transform.rotation *= Quaternion.Euler(0, -difference, 0);
        }
        // With closest true the walk begins at the curve sample nearest the player, not at the
        // first sample.
        UpdateTarget(player, true);
    }

    public void UpdateTarget(Player player, bool closest) => currentTarget = NextTarget(player, closest);

    private Vector3 NextTarget(Player player, bool closest)
    {
        if (walkCurves)
        {
            Vector3 nextTarget;
            // When the samples run out, random mode shifts the control points left by one and
            // appends a fresh random point, so the new segment reuses the previous points.
            // Waypoint mode only restarts at sample 0.
            if (catmullIndex >= calculatedPoints.Count)
            {
                if (targetPointsRandom)
                {
                    for (int posIndex = 1; posIndex < targetPositions.Length; posIndex++)
                    {
                        targetPositions[posIndex - 1] = targetPositions[posIndex];
                    }
                    targetPositions[3] = RandomPosInCircle(player);
                    calculatedPoints = Utilities.FillCatmullRom(targetPositions, index, accuracy, alpha);
                }
                catmullIndex = 0;
            }
            if (!closest)
            {
                nextTarget = calculatedPoints[catmullIndex];
                catmullIndex++;
            }
            else
            {
                (Vector3 position, float distance) shortest = (calculatedPoints[0], Vector3.Distance(calculatedPoints[0], player.transform.position));
                int shortestIndex = 0;
                for (int posIndex = 1; posIndex < calculatedPoints.Count; posIndex++)
                {
                    float currentDistance = Vector3.Distance(calculatedPoints[posIndex], player.transform.position);
                    if (currentDistance < shortest.distance)
                    {
                        shortest = (calculatedPoints[posIndex], currentDistance);
                        shortestIndex = posIndex;
                    }
                }
                nextTarget = shortest.position;
                catmullIndex = shortestIndex;
            }
            return nextTarget;
        }
        if (targetPointsRandom)
        {
            return RandomPosInCircle(player);
        }
        // Waypoint mode with no targets logs an error and returns the world origin.
        if (targets.Length == 0)
        {
            Debug.LogError("No Targets for " + name);
            return Vector3.zero;
        }
        if (nextTargetRandom)
        {
            index = Random.Range(0, targets.Length);
        }
        else
        {
            // Cycles with wraparound: with 3 targets, index goes 1, 2, 0. Init leaves index at 0
            // here, so the first target chosen is targets[1].
            index = (index + 1) % targets.Length;
        }
        return targets[index].position;
    }

    private Vector3 RandomPosInCircle(Player player)
    {
        return Utilities.RandomPosInCircle(player.origin, movementRadius, player.transform.forward, player.transform.right);
    }

    private bool IsGrounded(Player player)
    {
        // Checks whether the followed target is grounded, not this player, and is false when the
        // target is not a Player.
        return player.target is Player target && target.isGrounded;
    }

    private System.Collections.IEnumerator Jump(Player player)
    {
        isJumping = true;
        // The body stays kinematic while the coroutine waits, so physics does not move it, and it
        // is released once the target is grounded.
        player.body.isKinematic = true;
        while (!IsGrounded(player)) yield return null;
        player.body.isKinematic = false;
        isJumping = false;
    }

    protected sealed override void OnPlayerUpdate(Player player)
    {
        // Init needs the Player passed in, so it runs on the first update rather than in a Unity
        // callback.
        if (!inited)
        {
            Init(player);
            inited = true;
        }
            
        if (player.isStunned)
            return;

        // Get a fresh current target if not a fixed position
        if (player.target)
        {
            currentTarget = player.target.center.position;
        }
        // If reached the target, update target, constantly follow player if target is set
        else if (Vector3.Distance(player.transform.position, currentTarget) < 0.25)
        {
            // The 0.25 arrival radius is measured in full 3D, before the height is flattened
            // below.
            UpdateTarget(player, false);
        }

        // Ignore y difference
        currentTarget.y = player.transform.position.y;
        Vector3 targetDistance = currentTarget - player.transform.position;

        if (moveOnLine)
        {
            // Keeps only the part along the first-to-second position line; a target 3 units along
            // it and 2 across yields a 3-unit offset. currentTarget is rewritten to that projected
            // point.
            Vector3 projection = (targetPositions[1] - targetPositions[0]).normalized;
            targetDistance = Vector3.Project(targetDistance, projection);
            currentTarget = transform.position + targetDistance;
            if (player.target)
            {
                if (!isJumping)
                {
                    if (IsGrounded(player))
                    {
                        StartCoroutine(Jump(player));
                    }
                }
                else
                {
                    // While isJumping, the height is set to the y of the target's center.
                    transform.position = new Vector3(player.transform.position.x, player.target.center.position.y, player.transform.position.z);
                }
                // Within 0.25 along the line of a present target, the update ends without writing
                // absoluteMovement this frame.
                if (targetDistance.magnitude <= 0.25)
                {
                    return;
                }
            }
        }

        Quaternion desiredRotation = Quaternion.LookRotation(targetDistance.normalized);
        float angle = Vector3.Angle(targetDistance, player.transform.forward);
        float moveSpeed = speed;
        if (player.target)
        {
            // With a target, an afraid enemy uses fleeSpeed while the target is off the ground,
            // otherwise followSpeed; without a target, speed is used.
            moveSpeed = isAfraid && !IsGrounded(player) ? fleeSpeed : followSpeed;
        }

        if (PlayerInfo.blocked)
        {
            player.absoluteMovement = Vector3.zero;
        }
        else
        {
            // Calculate collision if player is from type AnimatedPlayer
            if (player.body.isKinematic)
            {
                // The movement vector doubles as a raycast of its own length. On a hit with
                // moveInput set, it is scaled to end at the hit, so speed 4 with a hit at 1 gives
                // length 1; on a hit without moveInput it is zeroed. Non-kinematic bodies skip
                // this branch and get no absoluteMovement write.
                Vector3 speed = moveSpeed * targetDistance.normalized;
                float illDistance = speed.magnitude;
                if (Physics.Raycast(player.transform.position, speed, out RaycastHit raycastHit, illDistance))
                {
                    if (player.moveInput)
                    {
                        speed *= raycastHit.distance / illDistance;
                    }
                    else
                    {
                        speed = Vector3.zero;
                    }
                }
                player.absoluteMovement = speed;
            }
        }
    }
}
