/*
 * Once this object's Animator finishes its layer-0 state, resets it to the default pose, then
 * disables the Animator, the Attacker and each direct child, leaving the object at rest.
 */
using UnityEngine;

// ####################################################################
// #################### Region: ToggleObjects ############################
// ####################################################################

#region Region: ToggleObjects
[RequireComponent(typeof(Animator), typeof(Attacker))]
public sealed class StoneDisable : MonoBehaviour
{
    private Animator animator;
    private Attacker attacker;

    void Awake()
    {
        animator = GetComponent<Animator>();
        attacker = GetComponent<Attacker>();
    }

    void Update()
    {
        // Uses >= 1, so it acts on the frame the state reaches its end.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 && !animator.IsInTransition(0))
        {
            animator.Rebind();
            animator.Update(0f);

            animator.enabled = false;
            attacker.enabled = false;

            foreach(Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }
}
#endregion
