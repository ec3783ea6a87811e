/*
 * Asset bundling a mixer output group with a volume and a pitch, both 1 by default.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/Random Sound Settings")]
public sealed class RandomSoundSettings : ScriptableObject
{
    public UnityEngine.Audio.AudioMixerGroup outputGroup;
    public float volume = 1f, pitch = 1f;
}
