/*
 * Plays rolling and impact sounds for this rigidbody from its collisions, with count tracking how
 * many contacts are open.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public sealed class Kugelsound : MonoBehaviour {
    [SerializeField] private PlayAudio roll;
    [SerializeField] private float relativeImpactVelocity = 10;
    [SerializeField] private float angualarImpactVelocity = 2;
    [SerializeField] private PlayAudio impact;

    [SerializeField] private AudioSource source;

    private Rigidbody rigidbody;

    [SerializeField] private int count;

    private void Start() {
        rigidbody = GetComponent<Rigidbody>();
    }

    private void OnCollisionStay(Collision col) {
        // Rolling needs angular speed above a literal 2 and at least one open contact.
        if (rigidbody.angularVelocity.magnitude <= 2 || count < 1) return;
        roll.PlayClipNoOverlap();
    }
    private void OnCollisionEnter(Collision col) {
        count++;
        // An impact needs relative speed above relativeImpactVelocity and spin above
        // angualarImpactVelocity.
        if (col.relativeVelocity.magnitude <= relativeImpactVelocity) return;
        if (rigidbody.angularVelocity.magnitude <= angualarImpactVelocity) return;
        impact.PlayClip();
    }
    private void OnCollisionExit(Collision col) {
        if (count >= 1) count--;
        // When the last contact ends, fades source out over 0.2 seconds.
        if (count == 0) StartCoroutine(PlayAudio.FadeOut(source, 0.2f, roll, 0));
    }
}
