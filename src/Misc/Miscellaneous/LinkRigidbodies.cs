/*
 * Makes a set of rigidbodies dynamic while this component is enabled and kinematic while it is
 * disabled.
 */
using UnityEngine;

public sealed class LinkRigidbodies : MonoBehaviour {
    [SerializeField]
    private Rigidbody[] rigidbodies;

    private void Awake() {
        // An empty array falls back to every Rigidbody on this object and its children.
        if(rigidbodies.Length == 0)
            rigidbodies = GetComponentsInChildren<Rigidbody>();
    }

    private void OnEnable() {
        foreach(var rbody in rigidbodies)
            rbody.isKinematic = false;
    }

    private void OnDisable() {
        foreach(var rbody in rigidbodies)
            rbody.isKinematic = true;
    }
}
