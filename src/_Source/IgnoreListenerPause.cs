/*
 * Lets this AudioSource keep playing while AudioListener.pause is set.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public sealed class IgnoreListenerPause : MonoBehaviour
{
    void Start()
    {
        GetComponent<AudioSource>().ignoreListenerPause = true;
    }
}
