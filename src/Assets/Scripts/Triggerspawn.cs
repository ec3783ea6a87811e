/*
 * When the player enters, ObjectSpawner.Spawn is called on spawner and, if it is set, on spawner2.
 * This trigger then destroys itself, so it fires once.
 */
using UnityEngine;

public sealed class Triggerspawn : MonoBehaviour
{
	[SerializeField] private GameObject spawner;
	[SerializeField] private GameObject spawner2;

	private void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();

		if (!PlayerInfo.IsPlayer(player))
		{
			return;
		}

		// spawner must carry an ObjectSpawner component.
		spawner.GetComponent<ObjectSpawner>().Spawn();

		if (spawner2)
		{
			spawner2.GetComponent<ObjectSpawner>().Spawn();
		}
		
		Destroy(gameObject);
	}
}
