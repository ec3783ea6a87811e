/*
 * Moves the player to a goal transform when the player touches this trigger, doing the move inside
 * a screen fade. Teleport can also be called directly; without a goal it does nothing. Subclasses
 * hook in through OnTeleport, which runs right after the fade is requested, and OnSetPosition,
 * which runs after the player has been placed.
 */
using UnityEngine;
using UltEvents;

public class Teleporter : MonoBehaviour
{
    public Transform goal = null;

    [SerializeField]
    private UltEvent enter = null;

    [SerializeField]
    private UltEvent onTouch = null;

    void OnTriggerEnter(Collider col)
    {
        if(!(col.GetComponentInParent<Entity>() is Player player))
        {
            return;
        }

        if(!PlayerInfo.IsPlayer(player))
        {
            return;
        }

        onTouch.Invoke();
        Teleport(player);
    }

    void SetPosition(Player player)
    {
        enter.Invoke();

        player.transform.position = goal.position;
        player.transform.rotation = goal.rotation;

        // The camera is refreshed only when PlayerInfo has data for this player.
        var data = PlayerInfo.GetPlayer(player);

        if(data != null)
        {
            data.RefreshCamera();
        }

        OnSetPosition(player);
    }
    
    protected virtual void OnSetPosition(Player player) {}

    public void Teleport(Player player)
    {
        if(!goal) { return; }

        PlayerInfo.Fade(() => { SetPosition(player); });

        OnTeleport(player);
    }

    protected virtual void OnTeleport(Player player) {}
}
