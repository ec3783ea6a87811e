/*
 * Plays a PlayableDirector when the player enters this trigger. The director defaults to one on
 * the same object and can be replaced at runtime through the public field.
 */
using UnityEngine;
using UnityEngine.Playables;

public sealed class PlayableTrigger : MonoBehaviour
{
    public PlayableDirector playable = null;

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

        if(playable)
        {
            playable.Play();
        }
    }
}
