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
        parent.transform.position = parent.position;
    }
}
#endregion
