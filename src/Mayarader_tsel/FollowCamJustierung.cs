/*
 * After the player enters the trigger, shifts the CameraFollow offset in ten steps, one every
 * MaxTimer seconds. Each step subtracts x, y and z from the offset's axes.
 */
using UnityEngine;

public sealed class FollowCamJustierung : MonoBehaviour
{
    [SerializeField]
    float MaxTimer = 0.33f;

    [SerializeField]
    float z = 1.33f;

    [SerializeField]
    CameraFollow CF;

    [SerializeField]
    Transform CamFollower;

    [SerializeField]
    float x;

    [SerializeField]
    float y;

    float timer;
    int count;

    void Start()
    {
        timer = MaxTimer;
        // Starting at 10 keeps Update idle until the player enters. Re-entry resets count to 0 and
        // runs ten more steps.
        count = 10;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<Entity>() is not Player)
        {
            return;
        }

        count = 0;
    }

    void Update()
    {
        if (count >= 10)
        {
            return;
        }

        timer -= Time.deltaTime;

        if (timer >= 0.0f)
        {
            return;
        }

        // With the defaults MaxTimer 0.33 and z 1.33, the offset's z drops by 13.3 over about 3.3
        // seconds.
        timer = MaxTimer;
        CF.offset.z -= z;
        CF.offset.y -= y;
        CF.offset.x -= x;
        count++;
    }
}
