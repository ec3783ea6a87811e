/*
 * When the player enters this trigger, it points a separate PlayableTrigger at this object's
 * director. That trigger then plays this director on the player's next visit.
 */
using UnityEngine;
using UnityEngine.Playables;

public sealed class PlayableActivator : MonoBehaviour
{
    [SerializeField]
    private PlayableTrigger activated = null;

    [SerializeField]
    private PlayableDirector playable = null;

    void Awake()
    {
        if(playable == null)
        {
            playable = GetComponent<PlayableDirector>();
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if(!PlayerInfo.IsPlayer(col.GetComponentInParent<Player>()))
        {
            return;
        }

        // Unity still sends trigger callbacks to disabled components, hence the explicit check.
        if(!enabled)
        {
            return;
        }

        activated.playable = playable;
    }
}
