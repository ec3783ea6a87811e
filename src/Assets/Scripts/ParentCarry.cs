/*
 * Carries one DynamicBody along with whichever is higher, this transform or the optional other
 * transform, and keeps the body kinematic while it is carried. Parent attaches a body once and
 * adds a RigidbodyUpdatePosition helper to it. Unparent releases the body and removes the helper.
 * Pause and Resume only toggle kinematic without detaching.
 */
using UnityEngine;

public sealed class ParentCarry : MonoBehaviour
{
    [SerializeField]
    private Transform otherTransform = null;

    private DynamicBody dynamicBody = null;

    void FixedUpdate()
    {
        if(dynamicBody == null)
        {
            return;
        }

        // Follows the higher point. With this at y 2 and the other at y 1, the body goes to this
        // transform; on a tie it goes to the other.
        if(!otherTransform || transform.position.y > otherTransform.position.y)
        {
            dynamicBody.transform.position = transform.position;
            dynamicBody.transform.rotation = transform.rotation;
        }
        else if(otherTransform)
        {
            dynamicBody.transform.position = otherTransform.position;
            dynamicBody.transform.rotation = otherTransform.rotation;
        }
    }

    public void Resume()
    {
        if(dynamicBody == null)
        {
            return;
        }

        dynamicBody.transform.localPosition = Vector3.zero;
        dynamicBody.transform.localRotation = Quaternion.identity;
        dynamicBody.isKinematic = true;
    }

    public void Pause()
    {
        if(dynamicBody == null)
        {
            return;
        }

        dynamicBody.isKinematic = false;
    }

    public void Parent(DynamicBody dynamicBody)
    {
        // A second body is ignored while one is already carried; it must be unparented first.
        if(this.dynamicBody)
        {
            return;
        }

        this.dynamicBody = dynamicBody;
        dynamicBody.gameObject.AddComponent<RigidbodyUpdatePosition>();
        Resume();
    }

    public void Unparent()
    {
        if(dynamicBody == null)
        {
            return;
        }

        Pause();
        Destroy(dynamicBody.GetComponent<RigidbodyUpdatePosition>());
        dynamicBody = null;
    }
}
