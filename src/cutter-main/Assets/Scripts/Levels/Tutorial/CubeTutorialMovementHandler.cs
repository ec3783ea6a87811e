/*
 * Runs the final move of the tutorial cube: it shows the water splash, unpauses the path follower,
 * calms the wave motion and starts a coroutine that controls speed. The coroutine ramps speed up
 * to finalMovementSpeed and lets the cube cycle for a while. It then waits for the middle
 * waypoint, stops looping, and slows the cube by distance toward the first waypoint before playing
 * the final rotation.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class CubeTutorialMovementHandler : CubeMovementHandler
{
    [SerializeField] private float waterSplashSize = 50f;
    [SerializeField] private float cubeFinalCyclingTime = 8f;
    
    private int halfWaypoint;
    
    public sealed override void InitializeFinalMove()
    {
        StartAnimation("FinishedColoring", false);
        waterSplashSprite.SetActive(true);
        waterSplash.Scale(waterSplashSize);
        pathFollower.Unpause();
        // Amplitude 0.3, frequency 2 and offset 0.2, with pitch strength and speed 0, which turns
        // pitching off.
        cubeWaver.AlterParameters(0.3f, 2f, 0.2f, 0, 0);
        StartCoroutine(WaitingForCyclingEnd());
        base.InitializeFinalMove();
    }

    private IEnumerator WaitingForCyclingEnd()
    {
        halfWaypoint = pathFollower.waypoints.Length / 2;
        // Speed rises by 0.5 per physics step; e.g. from 0 to a final speed of 10 takes 20 steps,
        // and it can overshoot when the gap is not a multiple of 0.5.
        while (pathFollower.speed < finalMovementSpeed)
        {
            pathFollower.speed += 0.5f;
            yield return Utilities.yieldFixedUpdate;
        }
        yield return new WaitForSeconds(cubeFinalCyclingTime);
        // The half waypoint is Length / 2 rounded down, polled every 0.05 seconds.
        while (pathFollower.waypointIndex != halfWaypoint)
        {
            yield return new WaitForSeconds(0.05f);
        }
        pathFollower.repeat = false;
        var inverseLerp = 1f;
        var maxDistance = (pathFollower.waypoints[halfWaypoint].transform.position - pathFollower.waypoints[0].transform.position).magnitude;
        while (pathFollower.enabled && pathFollower.speed > 7) 
        {
            var currentDistance = (transform.position - pathFollower.waypoints[0].transform.position).magnitude;
            inverseLerp = Mathf.InverseLerp(0, maxDistance, currentDistance);
            // Speed follows the distance to waypoint 0 as a fraction of the half-way distance:
            // finalMovementSpeed at the half point, falling toward 7; the loop ends at 7 or when
            // the follower disables itself.
            pathFollower.speed = Mathf.Lerp(7, finalMovementSpeed, inverseLerp);
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
        
        anim.Play("FinalRotation");
    }
}
