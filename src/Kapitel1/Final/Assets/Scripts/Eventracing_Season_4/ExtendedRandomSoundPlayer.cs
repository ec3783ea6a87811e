/*
 * Feeds RandomSoundPlayer from a Sound array: the count is its length, and RefreshSound copies the
 * current entry's clip, volume and pitch.
 */
using UnityEngine;

public sealed class ExtendedRandomSoundPlayer : RandomSoundPlayer
{
    [SerializeField]
    private Sound[] sounds;
    [SerializeField]
    private UnityEngine.Audio.AudioMixerGroup outputGroup;

    protected override int soundCount { get { return sounds.Length; } }

    protected override void RefreshSound()
    {
        Sound sound = sounds[(int)currentSound];

        audioSource.clip = sound.clip;
        audioSource.volume = sound.volume;
        audioSource.pitch = sound.pitch;
        // Without a group set, the source keeps its existing routing.
        if (outputGroup)
        {
            audioSource.outputAudioMixerGroup = outputGroup;
        }
    }
}
