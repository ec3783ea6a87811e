/*
 * Restarts the referenced PlayAudio through a coroutine whenever its cr_running flag is false.
 */
using UnityEngine;

public sealed class DelayedAudioLoop : MonoBehaviour
{
    [SerializeField]
    private PlayAudio audio;
    
    void Update()
    {
        if (!audio.cr_running)
        {
            StartCoroutine(PlayAudio.PlayAfterSeconds(0, .5f, audio));
        }
    }
}
