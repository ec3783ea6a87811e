/*
 * Puts the player at goal's position and rotation, then calls RefreshCamera on the player data.
 */
using UnityEngine;

public sealed class TeleportTo : MonoBehaviour {
    public Transform goal;

    public void Teleport() {
        PlayerInfo.Data player = PlayerInfo.GetPlayer(); 
        player.player.transform.position = goal.position;
        player.player.transform.rotation = goal.rotation;

        player.RefreshCamera();
    }
}
