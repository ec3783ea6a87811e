/*
 * Sets the tag of objects named "Flussrad" to "Untagged" as they enter, so tag-based checks such
 * as Raddespawn's "Tank" test stop matching them.
 */
using UnityEngine;


public sealed class Raddisarm : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.name == "Flussrad")
		{
			col.gameObject.tag = "Untagged";
		}
	}

}
