/*
 * A homing ice missile that moves through four phases on fixed steps. It follows the player until
 * one second before maxLifetime, shakes for one second, flies straight up for timeFlyingUp, then
 * falls under boosted gravity. Hitting the floor spawns an object and explodes it, hitting a
 * non-entity restarts the shake while bounces remain, and anything else explodes it.
 */
using UnityEngine;

public sealed class IceMissile : HomingMissile
{
    private const float defaultSpeed = 1f;

    [SerializeField]
    private uint maxBounces = 3;

    [SerializeField]
    private float maxLifetime;

    [SerializeField]
    private float timeFlyingUp;

    [SerializeField]
    private float maxShake;

    [SerializeField]
    private float fallspeedMultiplier;

    [SerializeField]
    private GameObject spawningObject;

    [SerializeField]
    private UltEvents.UltEvent onFlyUp;
    [SerializeField]
    private UltEvents.UltEvent onFall;

    private Phase phase;
    private float time;
    int countFramesInEnd = 0;

    void FixedUpdate()
    {
        time += Time.fixedDeltaTime;

        switch (phase)
        {

            case Phase.Follow:
                countFramesInEnd = 0;

                Vector3 dir = GetPlayerDirection();
                MoveForward(dir, defaultSpeed);

                if (time >= maxLifetime - 1f)
                {
                    phase = Phase.Shake;
                    // Subtracting the phase length instead of zeroing keeps the overshoot; with
                    // maxLifetime 5 and time 4.02, the shake starts at 0.02.
                    time -= maxLifetime - 1f;
                    return;
                }
                break;

            case Phase.Shake:
                // Movement speed shrinks from 0.5 to 0 over the one-second shake.
                float sizeFactor = 0.5f * (1f - time);


                Vector3 dir2;
                // A new random direction is picked every tenth fixed step; in between, the missile
                // keeps moving along its facing.
                if (countFramesInEnd % 10 == 0)
                {
                    dir2 = Random.onUnitSphere * maxShake;
                    // Maps y from the range -maxShake to maxShake onto 0 to maxShake, so the shake
                    // direction never points downward.
                    dir2.y = (dir2.y + maxShake) / 2f;
                }
                else
                {
                    dir2 = transform.forward;
                }

                MoveForward(dir2, sizeFactor);
                countFramesInEnd++;

                if (time >= 1)
                {
                    phase = Phase.FlyUp;
                    onFlyUp.Invoke();
                    time -= 1;
                    return;
                }
                break;

            case Phase.FlyUp:
                MoveForward(Vector3.up, 2.5f);

                if (time >= timeFlyingUp)
                {
                    phase = Phase.Fall;
                    onFall.Invoke();
                    time -= timeFlyingUp;
                    return;
                }
                break;

            case Phase.Fall:
                rigidbody.useGravity = true;

                //falls schneller als unity-gravity erlaubt
                rigidbody.AddForce(Physics.gravity * fallspeedMultiplier, ForceMode.Acceleration);

                break;

        }
    }

    void OnCollisionEnter(Collision collision)
    {
        var isMissile = collision.collider.GetComponent<IceMissile>();
        // Missiles ignore collisions with each other.
        if (isMissile) return;

        if (spawningObject && collision.collider.CompareTag("Floor"))
        {
            // The contact point is read now, then the object spawns 0.05 s later and the missile
            // explodes.
            var createPoint = collision.contacts[0].point;
            Utilities.InvokeDelayed(this, () => CreateObject(createPoint), 0.05f);
            return;
        }

        // Bounces happen only off non-entity colliders; each one restarts the shake phase and uses
        // up one of maxBounces.
        if (maxBounces > 0 && !(bool)collision.collider.GetComponentInParent<Entity>())
        {
            phase = Phase.Shake;
            time = 0f;
            maxBounces--;
            return;
        }

        Explode();
    }

    public void SlowDown(float changeSpeedBy)
    {
        // The value is added, so a negative argument slows the missile.
        speed += changeSpeedBy;
    } 

    private void CreateObject(Vector3 createPoint)
    {
        var obj = Instantiate(spawningObject, createPoint, Quaternion.identity);
        obj.transform.Rotate(Random.Range(-10F, 10F), Random.Range(0, 360f), Random.Range(-10F, 10F));
        Explode();
    }

    private enum Phase
    {
        Follow, Shake, FlyUp, Fall
    };
}
