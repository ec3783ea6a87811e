/*
 * Launches the assigned rigidbody by enabling gravity and its collider, then applies force with
 * forceMode and plays failureSound if set.
 */
using UnityEngine;

public sealed class LostStoneBlockItemEmitter : MonoBehaviour {
    [SerializeField] private new Rigidbody rigidbody;
    [SerializeField] private ForceMode forceMode;
    [SerializeField] private Vector3 force;
    [SerializeField] private AudioSource failureSound;

    public void EmitItem() {
        if (!rigidbody) return;
        rigidbody.useGravity = true;
        rigidbody.gameObject.GetComponent<Collider>().enabled = true;
        // Velocity is cleared first, so the launch does not depend on earlier motion.
        rigidbody.velocity = Vector3.zero;
        rigidbody.AddForce(force, forceMode);
        if (failureSound) failureSound.Play();
    }
}
