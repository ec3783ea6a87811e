/*
 * Moves this object along world +X at 50 units per second while a player stays in its trigger and
 * butterfly story progress is 2.
 */
using UnityEngine;

public sealed class ButterflyMovement : MonoBehaviour
{
	public void OnTriggerStay(Collider col)
	{
		// The cast gives null when the entity is not a Player.
		var player = col.GetComponentInParent<Entity>() as Player;
		if (!PlayerInfo.IsPlayer(player)) return;
		if (Savegame.self.progress[(uint)Story.ButterflyStory] == 2)
			transform.position += Vector3.right * 50 * Time.deltaTime;
	}
}
