/*
 * Destroys any object tagged "Tank" that enters this trigger.
 */
using UnityEngine;

public sealed class RadDestroyer : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag("Tank"))
		{
			return;
		}
		Destroy(other.gameObject);
	}
}
