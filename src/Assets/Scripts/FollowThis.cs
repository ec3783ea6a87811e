/*
 * Copies the assigned Transform's world position onto this object every frame, leaving rotation
 * and scale alone; parent must be assigned.
 */
using UnityEngine;

// ####################################################################
// #################### Region: FollowObj ####################
// ####################################################################

#region Region: FollowObj
public sealed class FollowThis : MonoBehaviour
{
    [SerializeField] private Transform parent;

    void Update()
    {
        transform.position = parent.position;
    }
}
#endregion
