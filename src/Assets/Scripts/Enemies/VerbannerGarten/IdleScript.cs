/*
 * Each entry into this state raises prolongCycle by one, stopping at maxShakes, and copies the
 * result into shakeLoop. Starting from 0 with maxShakes 3, successive entries give 1, 2, 3, 3.
 */
using UnityEngine;

public sealed class IdleScript : StateMachineBehaviour
{
	[SerializeField]
	private string prolongCycle;

	[SerializeField]
	private string shakeLoop;

	[SerializeField]
	private int maxShakes;

	public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (animator.GetInteger(prolongCycle) < maxShakes) animator.SetInteger(prolongCycle, animator.GetInteger(prolongCycle) + 1);
		animator.SetInteger(shakeLoop, animator.GetInteger(prolongCycle));
    }
}
