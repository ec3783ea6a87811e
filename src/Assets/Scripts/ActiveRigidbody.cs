/*
 * Hands the assigned rigidbody over to physics by clearing isKinematic when a collider whose
 * parent chain holds a Player entity enters this trigger; nothing sets it back.
 */
using UnityEngine;

public sealed class ActiveRigidbody : MonoBehaviour
{
	[SerializeField] private Rigidbody rigidbody;

	private void OnTriggerEnter(Collider other)
	{
		if(other.GetComponentInParent<Entity>() is Player _)
		{
			rigidbody.isKinematic = false;
		}
	}
}
