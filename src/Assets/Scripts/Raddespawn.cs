/*
 * Destroys any object that enters if it is tagged "Tank" or named "Flussrad". The name check still
 * catches wheels whose tag Raddisarm has cleared.
 */
using UnityEngine;

public sealed class Raddespawn : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.CompareTag("Tank"))
		{
			Destroy(col.gameObject);
			return;
		}

		if(col.gameObject.name == "Flussrad")
		{
			Destroy(col.gameObject);
		}

	}
}
