/*
 * On every state update, sets the bool parameter to whether the integer condition parameter is at
 * least 1 (0 gives false, 2 gives true).
 */
using UnityEngine;

public sealed class FreezeSetter : StateMachineBehaviour
{
    [SerializeField]
    private string parameter;

    [SerializeField]
    private string condition;

    public sealed override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(parameter, animator.GetInteger(condition) >= 1);
    }
}
