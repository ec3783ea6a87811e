using UnityEngine;

public sealed class Reverter : StateMachineBehaviour {
    [SerializeField] string parameter = null;

    //OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Clears the trigger on entry so it cannot start a later transition.
        animator.ResetTrigger(parameter);
    }
}
