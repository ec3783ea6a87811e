/*
 * Lets this object's Animator play one pass, then resets it, hands over to the activatable object
 * by enabling its Attacker and Animator, and deactivates itself.
 */
using UnityEngine;

// ####################################################################
// #################### Region: ToggleObjects ############################
// ####################################################################

#region Region: ToggleObjects
[RequireComponent(typeof(Animator))]
public sealed class SelfDisable : MonoBehaviour
{
    private Animator animator;
    private Animator otherAnimator;
    private Attacker otherAttacker;

    [SerializeField] private GameObject activatable;

    void Awake()
    {
        animator = GetComponent<Animator>();
        // The activatable object must carry both an Animator and an Attacker.
        otherAnimator = activatable.GetComponent<Animator>();
        otherAttacker = activatable.GetComponent<Attacker>();
    }

    void Update()
    {
        // normalizedTime above 1 means the layer-0 state has played past its end; excluding
        // transitions avoids acting while the state is changing.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !animator.IsInTransition(0))
        {
            // Rebind plus Update(0) returns the Animator to its default pose, ready for the next
            // activation.
            animator.Rebind();
            animator.Update(0f);

            otherAttacker.enabled = true;
            otherAnimator.enabled = true;

            gameObject.SetActive(false);
        }
    }
}
#endregion
