/*
 * Sets a named Animator bool to a fixed value whenever the owning state is left.
 */
using UnityEngine;

public sealed class BoolSetterExit : StateMachineBehaviour {
    [SerializeField] string parameter = null;
    [SerializeField] bool value = false;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetBool(parameter, value);
    }
}
