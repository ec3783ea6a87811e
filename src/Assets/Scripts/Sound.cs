/*
 * A clip with its own volume and pitch, used as defaults when SoundPlayer plays it.
 */
using UnityEngine;

[System.Serializable]
public sealed class Sound
{
    public AudioClip clip;
    [Range(0f, 1f)]
    public float volume = 1f;
    [Range(-3f, 3f)]
    public float pitch = 1f;
}
