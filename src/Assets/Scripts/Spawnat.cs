/*
 * When the player enters, spawnobj is created at spawnpos with the parent's rotation. This trigger
 * then destroys itself, so it fires once.
 */
using UnityEngine;

public sealed class Spawnat : MonoBehaviour
{
	[SerializeField] private GameObject spawnobj;
	[SerializeField] private Transform spawnpos;

	private void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();

		if(!PlayerInfo.IsPlayer(player))
		{
			return;
		}

		Instantiate(spawnobj, spawnpos.position, transform.parent.rotation);
		Destroy(gameObject);
	}

}
