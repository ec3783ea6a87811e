/*
 * Passes stop and resume requests for moving and looking straight through to the MovingPlayer set
 * in the inspector, which must be assigned before any of them is called.
 */
using UnityEngine;

public sealed class PlayerMovementSetter : MonoBehaviour
{
    [SerializeField]
    private MovingPlayer player;

    public void StopMoving()
    {
        player.StopMoving();
    }

    public void ContinueMoving()
    {
        player.ContinueMoving();
    }

    public void StopLooking()
    {
        player.StopLooking();
    }
    
    public void ContinueLooking()
    {
        player.ContinueLooking();
    }
}
