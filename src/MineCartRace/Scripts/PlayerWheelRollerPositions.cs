/*
 * Remembers the StandEnterable that the wheel-roller enter and exit calls act on. It is either the
 * last one whose collider entered the trigger, or the main player's own via ActivateCurrentPlayer.
 */
using UnityEngine;

public sealed class PlayerWheelRollerPositions : MonoBehaviour
{
    private StandEnterable standEnterable;
    
    private void OnTriggerEnter(Collider other)
    {
        StandEnterable enterable = other.GetComponentInParent<StandEnterable>();
        if (!enterable)
            return;

        standEnterable = enterable;
    }

    public void ActivateCurrentPlayer()
    {
        StandEnterable enterable = PlayerInfo.GetMainPlayer().GetComponent<StandEnterable>();
        if (!enterable)
            return;

        standEnterable = enterable;
    }

    /// <summary>
    /// Does nothing until one of those has set the field. The enterable is placed at enterPosition,
    /// its holder is turned to match, and the main player enters it; that player must be a
    /// MovingPlayer or the cast throws.
    /// </summary>
    public void EnterWheelRoller(Transform enterPosition)
    {
        if (!standEnterable)
            return;

        standEnterable.transform.SetPositionAndRotation(enterPosition.position, enterPosition.rotation);

        if (standEnterable.holder)
        {
            standEnterable.holder.transform.rotation = standEnterable.transform.rotation;
        }
        
        Player player = PlayerInfo.GetMainPlayer();
        standEnterable.OnStandEnter((MovingPlayer)player);
    }

    /// <summary>
    /// Without a remembered enterable that has visuals, only the main player is moved to
    /// playerPosition.
    /// </summary>
    public void ExitWheelRoller(Transform playerPosition, Transform wheelRollerPosition)
    {
        if (standEnterable && standEnterable.visuals)
        {
            standEnterable.ExitStand(playerPosition, wheelRollerPosition);
            return;
        }

        PlayerInfo.GetMainPlayer().transform.SetPositionAndRotation(playerPosition.position, playerPosition.rotation);
    }
}
