/*
 * While the player stays in the trigger, lifts them gently and counts up time. After
 * maxTimeInFountain seconds it throws them outward and upward and plays the particle effect at
 * their position.
 */
using UnityEngine;

public sealed class WaterFountainPushBack : MonoBehaviour
{
    [SerializeField] private float horizontalPower = default;
    [SerializeField] private float verticalPower = default;
    [SerializeField] private float time = default;
    [SerializeField] private float maxTimeInFountain = default;

    [SerializeField] private Vector3 distance = default;

    [SerializeField] private ParticleSystem particleSystem = default;

    private void KickOutPlayer(Collider other)
    {
        // Only x and y move to the player; the effect keeps its own z.
        particleSystem.transform.position = new Vector3(other.transform.position.x, other.transform.position.y,
            particleSystem.transform.position.z);

        distance = new Vector3(
            other.transform.position.x - transform.position.x,
            0,
            other.transform.position.z - transform.position.z).normalized;

        // The horizontal push points away from the fountain's centre in the ground plane; vertical
        // power is divided by 100 before use.
        other.attachedRigidbody.AddForce(
            new Vector3(
                other.transform.position.x - transform.position.x,
                0,
                other.transform.position.z - transform.position.z).normalized * horizontalPower, ForceMode.Impulse);
        other.attachedRigidbody.AddForce(new Vector3(0, verticalPower, 0) / 100f, ForceMode.Impulse);

        particleSystem.Play();
    }

    private void OnTriggerStay(Collider other)
    {
        if (!(other.GetComponentInParent<Entity>() is Player))
        {
            return;
        }

        // Lift is added only while upward speed is under 3, which limits how fast the fountain
        // raises the player.
        if (other.attachedRigidbody.velocity.y < 3)
        {
            other.attachedRigidbody.AddForce(new Vector3(0, 0.2f, 0) * verticalPower, ForceMode.Acceleration);
        }

        time += Time.deltaTime;

        if (time >= maxTimeInFountain)
        {
            KickOutPlayer(other);
            time = 0;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // time is one counter for the whole component, so any collider leaving the trigger resets
        // it.
        time = 0;
    }
}
