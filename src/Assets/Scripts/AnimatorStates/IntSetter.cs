using UnityEngine;

public sealed class IntSetter : StateMachineBehaviour {
    [SerializeField] string parameter = null;
    [SerializeField] int next = 0;
    [SerializeField] bool relative = false;

    //OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Runs on every entry. In relative mode the value is added, e.g. current 3 with next -1
        // gives 2.
        if (relative) {
            animator.SetInteger(parameter, animator.GetInteger(parameter) + next);
        }
        else {
            animator.SetInteger(parameter, next);
        }
    }
}
