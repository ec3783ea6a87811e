/*
 * Animator state behaviour that sets a named bool parameter to a fixed value whenever its state is
 * entered.
 */
using UnityEngine;

public sealed class BoolSetter : StateMachineBehaviour
{
    [SerializeField]
    private string parameter;
    [SerializeField]
    private bool value;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(parameter, value);
    }
}
