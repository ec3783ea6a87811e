/*
 * Deactivates any object tagged "Tempelrad" that enters this trigger.
 */
using UnityEngine;




public sealed class DustAway : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Tempelrad"))
		{
			other.gameObject.SetActive(false);
		}
		
	}
}
