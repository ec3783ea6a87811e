/*
 * Takes the main player out of its StandEnterable: it resets the player to its origin, exits the
 * stand without target transforms, then moves the player to playerPosition if one is set.
 */
using UnityEngine;

public sealed class LeaveEnterableHelper : MonoBehaviour
{
    [SerializeField] private Transform playerPosition;

    public void TryLeave()
    {
        Player player = PlayerInfo.GetMainPlayer();
        StandEnterable enterable = player.GetComponent<StandEnterable>();
        
        if (!enterable)
            return;
        
        player.ResetToOrigin();
        enterable.ExitStand(null, null);
        
        if (playerPosition)
        {
            PlayerInfo.MoveMainPlayer(playerPosition);
        }
    }
}
