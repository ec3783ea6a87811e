/*
 * Homing missile that steers toward the player each physics step through its base class. It
 * explodes when its lifetime runs out or when it collides after using up its bounces.
 */
using UnityEngine;

public sealed class CubeMissile : HomingMissile
{

    private readonly float normalMultiplier = 1f;

    [SerializeField]
    private int maxBounces;
    [SerializeField]
    private float maxLifetime;

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this counts down in
        // seconds.
        maxLifetime -= Time.deltaTime;
        if (maxLifetime <= 0f)
        {
            Explode();
            return;
        }

        var targetDirection = GetPlayerDirection();
        this.MoveForward(targetDirection, this.normalMultiplier);
    }

    private void OnCollisionEnter(Collision collision)
    {



        if (collision.collider.GetComponent<CubeMissile>() || collision.collider.GetComponent<CubeFight>())
            return;

        // Example: with two bounces, the third qualifying collision explodes; hits on other
        // missiles or on the boss never count.
        if (!collision.collider.GetComponent<CubeMissile>() && maxBounces > 0)
        {
            this.maxBounces--;
            return;
        }

        this.Explode();
    }
}
