/*
 * Swaps this object with its parent in the hierarchy during Awake, then removes itself.
 */
using UnityEngine;

public class SwitchParent : MonoBehaviour
{
    void Awake() {
        Transform oldParent = transform.parent;
        Quaternion worldRotation = transform.localRotation;
        Vector3 worldScale = transform.localScale;

        transform.SetParent(oldParent.parent);

        // SetParent keeps the world position; the old local rotation and scale values are then
        // reapplied.
        transform.localRotation = worldRotation;
        transform.localScale = worldScale;

        oldParent.SetParent(transform);

        Destroy(this);
    }
}
