/*
 * When a player collides with this object, PlayerInfo.Fade is called with Savegame.Reload as its
 * callback.
 */
using UnityEngine;

public sealed class Steamroller : MonoBehaviour
{
	private void OnCollisionEnter(Collision col)
	{
		Player player = col.gameObject.GetComponent<Player>();

		if(!PlayerInfo.IsPlayer(player))
		{
			return;
		}

		PlayerInfo.Fade(Savegame.Reload);
	}

}
