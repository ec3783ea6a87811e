/*
 * Makes the player's cursor target this point while the player is inside its trigger, and releases
 * the target on exit or when this component is disabled. Awake fills in this transform as the
 * target when none is set and assigns the next point's state, so points can be chained.
 */
using UnityEngine;

public sealed class PointOfInterest : MonoBehaviour
{
    [SerializeField]
    private PlayerCursor.State state = default;

    [SerializeField]
    private PointOfInterest next;

    void Awake()
    {
        if(state.target.transform == null)
        {
            state.target.transform = transform;
        }

        if(next)
        {
            state.next = next.state;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // Any collider whose parent Entity is not a Player is ignored.
        var player = col.GetComponentInParent<Entity>() as Player;

        if(!player)
        {
            return;
        }

        if(!player.cursor)
        {
            return;
        }

        player.cursor.Target(player, state);
    }

    void OnTriggerExit(Collider col)
    {
        var player = col.GetComponentInParent<Entity>() as Player;

        if(!player)
        {
            return;
        }

        if(!player.cursor)
        {
            return;
        }

        player.cursor.Untarget();
    }

    /// <summary>
    /// Untargets the main player's cursor even when this point is not the one being targeted.
    /// </summary>
    void OnDisable()
    {
        var player = PlayerInfo.GetMainPlayer();

        if(!player)
        {
            return;
        }

        if(!player.cursor)
        {
            return;
        }

        player.cursor.Untarget();
    }
}
