/*
 * On entering an animator state, sets an integer parameter to a random value from range.x to
 * range.y inclusive.
 */
using UnityEngine;

public class RandomSetter : StateMachineBehaviour
{
    [SerializeField] private string parameter;
    [SerializeField] private Vector2Int range;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Integer Random.Range excludes its maximum, hence the +1: range (1, 3) yields 1, 2 or 3.
        animator.SetInteger(parameter, Random.Range(range.x, range.y + 1));
    }
}
