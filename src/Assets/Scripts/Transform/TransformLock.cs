/*
 * Removes itself in Start, so its fields take no part in play.
 */
using UnityEngine;

public sealed class TransformLock : MonoBehaviour {
    Vector3 position;
    Quaternion rotation;
    Vector3 scale;
    bool isLocked = false;

    void Start() {
        Destroy(this);
    }
}
