/*
 * Destroys the parent object whenever this component is destroyed.
 */
using UnityEngine;

public sealed class DestroyParent : MonoBehaviour {
    void OnDestroy()
    {
        Destroy(transform.parent.gameObject);
    }
}
