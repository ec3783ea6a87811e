/*
 * Makes the assigned collider a trigger while this component is enabled, and solid otherwise.
 */
using UnityEngine;

public sealed class LinkTrigger : MonoBehaviour {
    [SerializeField] private new Collider collider;

    private void OnEnable() {
        collider.isTrigger = true;
    }

    private void OnDisable() {
        collider.isTrigger = false;
    }
}
