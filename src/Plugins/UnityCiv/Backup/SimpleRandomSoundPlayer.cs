/*
 * Gives RandomSoundPlayer its clip list and, on each refresh, loads the clip at currentSound into
 * audioSource.
 */
using UnityEngine;

public sealed class SimpleRandomSoundPlayer : RandomSoundPlayer {
    [SerializeField] AudioClip[] sounds;

    [SerializeField] RandomSoundSettings settings;

    protected override int soundCount => sounds.Length;

    protected override void RefreshSound() {
        audioSource.clip = sounds[currentSound];

        // Without a settings asset, the source keeps its current mixer group, volume and pitch.
        if (!settings) return;
        
        audioSource.outputAudioMixerGroup = settings.outputGroup;
        audioSource.volume = settings.volume;
        audioSource.pitch = settings.pitch;
    }
}
