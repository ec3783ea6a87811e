/*
 * Moves the object along a PathCreator path by distance. Each physics step adds speed times
 * speedFactor times the step time, then takes position and rotation at that distance. Example:
 * speed 5, factor 1 and step 0.02 advance 0.1 per step.
 */
using PathCreation;
using UnityEngine;

public sealed class PathFollower : MaybePhysical
{
    public PathCreator pathCreator;
    public EndOfPathInstruction endOfPathInstruction;

    public float speed = 5;
    public float speedFactor { get; set; } = 1;
    public float distanceTravelled;

    private void Start()
    {
        if (pathCreator != null)
        {
            // Subscribed to the pathUpdated event so that we're notified if the path changes during the game
            pathCreator.pathUpdated += OnPathChanged;
        }
    }

    /// <summary>
    /// Re-reads the distance from the closest point, so an edited path does not make the follower
    /// jump.
    /// </summary>
    private void OnPathChanged()
    {
        distanceTravelled = pathCreator.path.GetClosestDistanceAlongPath(_myTransform.position);
    }

    private void FixedUpdate()
    {
        if (pathCreator != null)
        {
            distanceTravelled += speed * speedFactor * Time.fixedDeltaTime;
            SetPosition(pathCreator.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction));
            SetRotation(pathCreator.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction));
        }
    }
}
