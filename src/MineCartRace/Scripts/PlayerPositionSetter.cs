/*
 * Teleports the main player to playerPosition inside the callback passed to PlayerInfo.Fade,
 * invoking fadeEvent just before the move. With blockPlayer set, PlayerInfo.blocked is raised
 * before the fade and cleared only after the move.
 */
using UltEvents;
using UnityEngine;

public sealed class PlayerPositionSetter : MonoBehaviour
{
    [SerializeField] private UltEvent fadeEvent;
    [SerializeField] private Transform playerPosition;
    [SerializeField] private bool blockPlayer = true;

    public void SetPlayerPositionAndRotation()
    {
        if (blockPlayer)
        {
            PlayerInfo.blocked = true;
        }
        
        PlayerInfo.Fade(() =>
        {
            fadeEvent.Invoke();
            PlayerInfo.GetMainPlayer().transform.SetPositionAndRotation(playerPosition.position, playerPosition.rotation);
            
            if (blockPlayer)
            {
                PlayerInfo.blocked = false;
            }
        });
    }
}
