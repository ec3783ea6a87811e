/*
 * On state entry, sets changingParameter to the current value of maxParameter when phase equals
 * phaseNumber, and otherwise to the fixed maxNumberInOtherPhase. For example, with phaseNumber 2
 * and phase 1, the fixed number is used.
 */
using UnityEngine;

public sealed class ResetStats : StateMachineBehaviour
{
    [SerializeField]
    private string phase;

    [SerializeField]
    private string changingParameter;

    [SerializeField]
    private string maxParameter;

    [SerializeField]
    private int phaseNumber;

    [SerializeField]
    private int maxNumberInOtherPhase;

    public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger(changingParameter, animator.GetInteger(phase) == phaseNumber? animator.GetInteger(maxParameter) : maxNumberInOtherPhase);
    }
}
