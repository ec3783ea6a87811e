/*
 * Each frame sets this object's world position to a target transform's position plus a fixed
 * offset.
 */
using UnityEngine;

public sealed class CopyPosition : MonoBehaviour {
    [SerializeField]
    Transform parentTransform;
    [SerializeField]
    Vector3 offset;

    void Update() {
        transform.position = parentTransform.position + offset;
    }
}
