/*
 * Switches a referenced object on only while this object's Animator plays the named clip on layer
 * 0 in its last tenth. Activate and Deactivate set it directly, but whenever an Animator is
 * present, Update overrides them on the next frame.
 */
using UnityEngine;

public sealed class ActivateCollider : MonoBehaviour
{
    Animator animator;
    AnimatorClipInfo[] currentClipInfo;
    float clipTime;
    string currentClipName;

    [SerializeField]
    private string targetClipName;

    [SerializeField]
    private GameObject col;

    void Update()
    {
        animator = gameObject.GetComponent<Animator>();

        if (animator)
        {
            currentClipInfo = animator.GetCurrentAnimatorClipInfo(0);
            currentClipName = currentClipInfo.Length > 0 ? currentClipInfo[0].clip.name : null;
            // normalizedTime is not wrapped, so 0.9 means 90% through the first loop, and later
            // loops such as 1.3 also pass the check.
            clipTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            if (currentClipName == targetClipName && clipTime >= 0.9f)
            {
                col.SetActive(true);
            }
            else
            {
                col.SetActive(false);
            }
        }
    }

    public void Activate()
    {
        col.SetActive(true);
    }

    public void Deactivate()
    {
        col.SetActive(false);
    }
}
