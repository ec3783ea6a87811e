/*
 * On entering its animator state, shows or hides the first child of the scene object named
 * "BeamHolder", as activateBeam says.
 */
using UnityEngine;

public sealed class ActivateFireBeam : StateMachineBehaviour
{
	[SerializeField]
	bool activateBeam;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameObject.Find("BeamHolder").transform.transform.GetChild(0).gameObject.SetActive(activateBeam);
	}
}
