/*
 * Latches a flag once a collider with the configured tag enters; it never resets.
 */
using UnityEngine;

public sealed class DetectTrigger : MonoBehaviour {
    [SerializeField]
    string checkTagWith;

    public bool triggerDetected { get; private set; }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag(checkTagWith)) triggerDetected = true;
    }
}
