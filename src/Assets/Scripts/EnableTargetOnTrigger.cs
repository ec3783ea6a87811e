/*
 * Enables the TargetObject component on an entering collider when it is not already active, which
 * makes that object selectable in ObjectsDetector.
 */
using UnityEngine;

public sealed class EnableTargetOnTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
		TargetObject target = col.GetComponent<TargetObject>();

		if(!target)
		{
			return;
		}

		if(col.GetComponent<TargetObject>().isActiveAndEnabled)
		{
			return;
		}

		col.GetComponent<TargetObject>().enabled = true;
	}
}
