/*
 * When a player enters the trigger, reparents them to this object's parent and moves them to
 * entryPosition. It also puts them and their children on the "Wall Riddle" layer. From then on it
 * holds their local z at 0 every physics step, keeping them in the parent's plane.
 */
using UnityEngine;

public sealed class WallEntry : MonoBehaviour
{
	[SerializeField]
	private Transform entryPosition;

	private Player player;

	private void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponentInParent<Entity>() as Player;
		if (!PlayerInfo.IsPlayer(player))
		{
			return;
		}
		player.transform.SetParent(base.transform.parent);
		player.transform.position = entryPosition.position;
		Utilities.SetLayer(player.transform.gameObject, "Wall Riddle", withChildren: true);
		player.RefreshLayer();
		this.player = player;
	}

	private void FixedUpdate()
	{
		if ((bool)player)
		{
			Vector3 localPosition = player.transform.localPosition;
			localPosition.z = 0f;
			player.transform.localPosition = localPosition;
		}
	}
}
