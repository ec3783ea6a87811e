using UnityEngine;

public sealed class Inverter : StateMachineBehaviour {
    [SerializeField] string parameter = null;

    //OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Flips the bool on every entry, so two entries bring back the original value.
        animator.SetBool(parameter, !animator.GetBool(parameter));
    }
}
