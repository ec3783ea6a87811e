/*
 * Plays a clip without overlap when an Audio-tagged collider or a Player enters the trigger, and
 * fades the source out over 0.5 s when an Audio-tagged collider leaves.
 */
using UnityEngine;

public sealed class CollisionPlayer : MonoBehaviour
{
    [SerializeField] PlayAudio audio1;
    [SerializeField] int TriggerChance;
    private AudioSource source;

    void Start()
    {
        source = audio1.GetComponent<AudioSource>();
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Audio"))
        {
            // The integer Random.Range excludes its upper bound, giving 1 to 99; with
            // TriggerChance 30, 70 of the 99 values play.
            var rng = Random.Range(1, 100);

            if (rng >= TriggerChance)
            {
                audio1.PlayClipNoOverlap();
            }
        }

        if (other.GetComponentInParent<Entity>() is Player)
        {
            audio1.PlayClipNoOverlap();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Audio"))
        {
            StartCoroutine(PlayAudio.FadeOut(source, 0.5f, audio1, 0));
        }
    }
}
