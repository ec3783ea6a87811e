/*
 * Each frame calls Utilities.LookPosition toward lookTransform's position, passing maxSpeed scaled
 * by frame time.
 */
using UnityEngine;

public sealed class InstantFocuser : MonoBehaviour {
    [SerializeField] private float maxSpeed = 360;

    public Transform lookTransform;

    public void Update() {
        Utilities.LookPosition(transform, lookTransform.position, maxSpeed *Time.deltaTime);
    }
}
