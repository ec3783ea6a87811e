/*
 * When use is set, draws a wire sphere gizmo with the referenced collider's radius at this
 * transform's position.
 */
using UnityEngine;

public sealed class ColliderDisplay : MonoBehaviour
{
    [SerializeField] SphereCollider col;
    [SerializeField] bool use;

    void OnDrawGizmos()
    {
        if (use)
        {
            Gizmos.DrawWireSphere(transform.position, col.radius);
        }
    }
}
