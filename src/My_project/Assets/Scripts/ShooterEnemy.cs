/*
 * Enemy that fires a stream of projectiles forward in timed bursts and keeps its box hitbox
 * stretched over the length of the stream. The attack cycles through Pausing, Expanding, Attacking
 * and Shrinking. Update handles the timed transitions and places each shot by its age. FixedUpdate
 * spawns shots at shotsPerSecond and moves the front (startOffset) and then the back (endOffset)
 * of the stream at projectileSpeed.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class ShooterEnemy : ExtendedEntity
{
    [SerializeField] private float shotsPerSecond = 0;
    [SerializeField] private float projectileSpeed = 5;
    [SerializeField] private float shootDistance = 10;
    [SerializeField] private GameObject projectile = null;

    /// <summary>
    /// Front and back of the shot stream along local forward; both are 0 while pausing.
    /// </summary>
    private float startOffset = 0;
    private float endOffset = 0;
    private BoxCollider hitbox = null;
    private List<Transform> shots = new List<Transform>();
    /// <summary>
    /// Time the next shot is due; it advances by 1/shotsPerSecond for each shot.
    /// </summary>
    private float currentTime = 0;
    private AttackState attackState = AttackState.Pausing;

    [SerializeField] private float attackDuration = 0;
    [SerializeField] private float pauseDuration = 0;
    private float startTime = 0;

    /// <summary>
    /// Counts the shots that would have fired during Shrinking, so the remaining shots keep moving
    /// forward even though none are added.
    /// </summary>
    private int offsetIndex = 0;

    private enum AttackState { Expanding, Attacking, Shrinking, Pausing }

    private void Start()
    {
        hitbox = GetComponent<BoxCollider>();
        currentTime = Time.time;
    }

    private void Update()
    {
        for (int i = 0; i < shots.Count; i++)
        {
            // A shot's age comes from its place in the list, with the newest one interval before
            // currentTime. For example, with shotsPerSecond 2, projectileSpeed 5 and currentTime
            // 0.2 s ahead, the newest shot is at (0.5 - 0.2) * 5 = 1.5 and the one before it at 4.
            float distance = (shots.Count - i + offsetIndex) / shotsPerSecond + Time.time - currentTime;
            distance *= projectileSpeed;
            // Shots past the front of the stream are destroyed, so the stream never runs ahead of
            // the hitbox.
            if (distance >= startOffset)
            {
                Destroy(shots[i].gameObject);
                shots.RemoveAt(i);
            }
            else
            {
                shots[i].localPosition = new Vector3(shots[i].localPosition.x, shots[i].localPosition.y, distance);
            }
        }

        switch (attackState)
        {
            case AttackState.Expanding:
            case AttackState.Attacking:
                if (Time.time >= startTime + attackDuration)
                {
                    attackState = AttackState.Shrinking;
                    startTime = Time.time;
                }
                break;
            case AttackState.Shrinking:
                // Kept at the current time while shrinking, so the pause is timed from the moment
                // shrinking ends.
                startTime = Time.time;
                break;
            case AttackState.Pausing:
                if (Time.time >= startTime + pauseDuration)
                {
                    // Collapses the hitbox to zero length at the origin before the stream grows
                    // again.
                    hitbox.size -= hitbox.size.z * Vector3.forward;
                    hitbox.center -= hitbox.center;
                    attackState = AttackState.Expanding;
                    startTime = Time.time;
                }
                break;
        }
    }

    private void FixedUpdate()
    {
        switch (attackState)
        {
            case AttackState.Expanding:
            case AttackState.Attacking:
                // Catches up one shot per interval, so several shots can spawn in one step when
                // the interval is shorter than the fixed step.
                for (; currentTime < Time.fixedTime; currentTime += 1 / shotsPerSecond)
                {
                    // Spreads shots at random over the hitbox's width and height around the enemy.
                    float diffX = Random.Range(-hitbox.size.x, hitbox.size.x) / 2;
                    float diffY = Random.Range(-hitbox.size.y, hitbox.size.y) / 2;
                    Vector3 position = new Vector3(transform.position.x + diffX, transform.position.y + diffY, transform.position.z);
                    shots.Add(Instantiate(projectile, position, transform.rotation, transform).transform);
                }
                break;
            case AttackState.Shrinking:
                for (; currentTime < Time.fixedTime; currentTime += 1 / shotsPerSecond)
                {
                    offsetIndex++;
                }
                break;
            case AttackState.Pausing:
                // Keeps the shot clock at the current time so no backlog of shots fires when
                // expanding starts.
                currentTime = Time.time;
                break;
        }
        switch (attackState)
        {
            case AttackState.Expanding:
                if (startOffset < shootDistance)
                {
                    startOffset += projectileSpeed * Time.fixedDeltaTime;
                    if (startOffset >= shootDistance)
                    {
                        startOffset = shootDistance;
                        attackState = AttackState.Attacking;
                    }
                }
                break;
            case AttackState.Shrinking:
                if (endOffset < shootDistance)
                {
                    endOffset += projectileSpeed * Time.fixedDeltaTime;
                    if (endOffset >= shootDistance)
                    {
                        // Once the back reaches shootDistance the stream is gone, so the offsets
                        // and the shot counter reset for the next cycle.
                        endOffset = startOffset = 0;
                        offsetIndex = 0;
                        attackState = AttackState.Pausing;
                    }
                }
                break;
        }
        hitbox.size = new Vector3(hitbox.size.x, hitbox.size.y, startOffset - endOffset);
        // The center sits midway between back and front; for example, endOffset 2 and startOffset
        // 10 give length 8 centered at 6.
        hitbox.center = Vector3.forward * (endOffset + startOffset) / 2;
    }
}
