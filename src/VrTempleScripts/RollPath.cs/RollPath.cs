/*
 * Moves an object one step at a time along a list of waypoint transforms. MoveForward and
 * MoveBackward refuse while a step is running or movement is disallowed, and play a bump animation
 * at either end of the list. Otherwise they point a SimpleFollowWaypoints mover from this
 * transform to the neighbouring point and fire rollEvent. A coroutine then slows both speed and
 * the roll animation as the target nears. hitDetectionActive is the lock between steps, and
 * position exposes the reached index.
 */
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class RollPath : MonoBehaviour
{
    /// <summary>
    /// Step lock: cleared when a step starts, and set again once under 30% of the step's distance
    /// remains, after an edge bump, or through SetHitDetection.
    /// </summary>
    private bool hitDetectionActive = true;
    [SerializeField]
    private List<Transform> points;
    [SerializeField]
    private int startIndex;
    private SimpleFollowWaypoints mover;
    private Animator animator;
    private float mainSpeed;
    private int currentIndex;
    /// <summary>
    /// Starts false, so each move attempt plays toHeavy and is refused until SetMoveState(true) is
    /// called.
    /// </summary>
    private bool allowedToMove;
    public UltEvent rollEvent;

    public int position
    {
        get
        {
            return currentIndex;
        }
    }

    private void Awake()
    {
        mover = GetComponent<SimpleFollowWaypoints>();
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        this.transform.position = points[startIndex].position;
        this.transform.rotation = points[startIndex].rotation;
        currentIndex = startIndex;
        mainSpeed = mover.speed;
        PlayRollAnimation(0);
    }

    public void MoveForward()
    {
        if (!hitDetectionActive)
            return;
        if (!CheckIfMoveIsAllowed())
            return;

        hitDetectionActive = false;
        if (CheckIfHitPathEdge(currentIndex + 1))
        {
            animator.Play("hitEnd", 1);
            SetHitDetection(true);
            return;
        }
        SetNewMovePositions(1);
        PlayRollAnimation(-1);
        StartCoroutine(SlowingDownWheel(-1));
    }

    public void MoveBackward()
    {
        if (!hitDetectionActive)
            return;
        if (!CheckIfMoveIsAllowed())
            return;

        hitDetectionActive = false;
        if (CheckIfHitPathEdge(currentIndex - 1))
        {
            animator.Play("hitEnd", 1);
            SetHitDetection(true);
            return;
        }

        SetNewMovePositions(-1);
        PlayRollAnimation(1);
        StartCoroutine(SlowingDownWheel(1));
    }

    /// <summary>
    /// Skips the lock, permission and edge checks; direction must keep currentIndex + direction
    /// inside points.
    /// </summary>
    public void BounceBack(int direction)
    {
        hitDetectionActive = false;
        SetNewMovePositions(direction);
        PlayRollAnimation(-direction);
        StartCoroutine(SlowingDownWheel(-direction));
    }

    /// <summary>
    /// Only moves the transform; currentIndex is untouched, so position keeps reporting the old
    /// index.
    /// </summary>
    public void SetPosition(int positionIndex)
    {
        this.transform.position = points[positionIndex].position;
        this.transform.rotation = points[positionIndex].rotation;
    }

    public void PlayRollAnimation(float speed)
    {
        animator.SetFloat("Direction", speed);
    }

    public void SetHitDetection(bool active)
    {
        hitDetectionActive = active;
    }

    public void SetMoveState(bool moveAllowed)
    {
        allowedToMove = moveAllowed;
    }

    private void SetNewMovePositions(int direction)
    {
        Transform[] nextPoints = new Transform[]{
                this.transform,
                points[currentIndex + direction]
        };

        // The index advances as the step starts, so position already reports the target while
        // rolling.
        currentIndex += direction;
        mover.waypoints = nextPoints;
        mover.waypointIndex = 0;
        mover.enabled = true;
        mover.speed = mainSpeed;
        rollEvent.Invoke();
    }

    private bool CheckIfMoveIsAllowed()
    {
        if (!allowedToMove)
        {
            animator.Play("toHeavy", 1);
        }
        return allowedToMove;
    }

    IEnumerator SlowingDownWheel(int direction)
    {
        float startDistance = Vector3.Distance(transform.position, points[currentIndex].position);
        float startSpeed = mover.speed;
        while (mover.enabled)
        {
            // movePart is remaining distance over starting distance, about 1 at first and near 0
            // on arrival; with startSpeed 4 and half the way left, speed is 0.5 + 0.5 * 4 = 2.5
            // and the animation runs at 0.6 times direction.
            float movePart = GetPathDistance() / startDistance;
            mover.speed = 0.5f + (movePart) * startSpeed;
            animator.SetFloat("Direction", (0.1f + (movePart)) * direction);
            // Input is accepted again before the mover has stopped.
            if (movePart < 0.3)
            {
                SetHitDetection(true);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    private float GetPathDistance()
    {
        return Vector3.Distance(this.transform.position, points[currentIndex].position);
    }

    private bool CheckIfHitPathEdge(int newIndex)
    {
        return newIndex < 0 || newIndex >= points.Count ;
    }
}
