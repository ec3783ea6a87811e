/*
 * Plays SoundSet clips through a pool of AudioSources that Awake adds to this object, all given
 * the same 3D settings. Play picks a random sound from the set, avoiding the one played last for
 * that set, and takes the first idle pooled source. It records that source on the set so Stop can
 * find it later. PlayOneShot uses one dedicated extra source, and PlayOneShotExternal plays from a
 * temporary object at the current pose that is destroyed after the clip's length.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class SoundPlayer : MonoBehaviour
{
    [SerializeField, Range(0f, 1f)]
    private float
        spatialBlend = 1f;
    [SerializeField]
    private float
        minDistance = 10f,
        maxDistance = 100f;
    [SerializeField]
    private AudioRolloffMode rolloffMode = default;
    [SerializeField, Range(0f, 1.1f)]
    private float reverbZoneMix = 1f;
    [SerializeField, Range(0f, 5f)]
    private float dopplerLevel = default;
    [SerializeField, Range(0f, 360f)]
    private float spread = default;

    [SerializeField]
    private uint audioSourceCount = 8;
    /// <summary>
    /// Index of the last sound played for each set, starting at 0, so RandomSound can avoid
    /// repeating it.
    /// </summary>
    public Dictionary<SoundSet, uint> lastSounds = new Dictionary<SoundSet, uint>();

    private AudioSource oneshotPlayer;
    private AudioSource[] availableSources;

    private void SetValues(AudioSource source)
    {
        source.spatialBlend = spatialBlend;
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;
        source.rolloffMode = rolloffMode;
        source.reverbZoneMix = reverbZoneMix;
        source.dopplerLevel = dopplerLevel;
        source.spread = spread;
    }
    private void Awake()
    {
        // The one-shot source is kept apart from the pool, so one-shots never occupy a pooled
        // source.
        oneshotPlayer = gameObject.AddComponent<AudioSource>();
        SetValues(oneshotPlayer);

        availableSources = new AudioSource[audioSourceCount];
        for (uint i = 0; i < audioSourceCount; i++)
        {
            AudioSource newSource = gameObject.AddComponent<AudioSource>();
            SetValues(newSource);
            availableSources[i] = newSource;
        }
    }

    public void Play(SoundSet soundSet)
    {
        // -1 means keep the sound's own volume and pitch and start at once.
        Play(soundSet, -1, -1, -1);
    }

    private Sound RandomSound(SoundSet soundSet)
    {
        if (!lastSounds.ContainsKey(soundSet))
        {
            lastSounds.Add(soundSet, 0);
        }

        uint lastSound = lastSounds[soundSet];
        Sound sound = soundSet.RandomSound(ref lastSound);
        lastSounds[soundSet] = lastSound;
        return sound;
    }

    public void Play(SoundSet soundSet, float volume, float pitch, float delay)
    {
        if (soundSet == null)
        {
            Debug.LogError($"Sound set missing for {name}");
            return;
        }

        Sound sound = RandomSound(soundSet);

        foreach (AudioSource source in availableSources)
        {
            if (source.isPlaying)
            {
                continue;
            }

            // The set keeps only its latest source, which Stop relies on.
            soundSet.source = source;
            source.outputAudioMixerGroup = soundSet.mixerGroup;
            source.clip = sound.clip;
            // Only exactly -1 selects the default; any other value, including other negatives, is
            // used as given.
            source.volume = volume != -1 ? volume : sound.volume;
            source.pitch = pitch != -1 ? pitch : sound.pitch;
            source.loop = soundSet.loop;

            if (delay == -1)
            {
                source.Play();
            }
            else
            {
                source.PlayDelayed(delay);
            }
            // Stops at the first idle source; if every source is busy, the sound is dropped
            // without any message.
            return;
        }
    }

    public void PlayOneShot(SoundSet soundSet)
    {
        Sound sound = RandomSound(soundSet);
        oneshotPlayer.outputAudioMixerGroup = soundSet.mixerGroup;
        oneshotPlayer.PlayOneShot(sound.clip, sound.volume);
    }

    public void PlayOneShotExternal(SoundSet soundSet)
    {
        Sound sound = RandomSound(soundSet);
        // A separate object keeps playing even if this one moves or is destroyed.
        AudioSource externalPlayer = new GameObject("soundPlayOneShot").AddComponent<AudioSource>();
        externalPlayer.transform.position = transform.position;
        externalPlayer.transform.rotation = transform.rotation;

        SetValues(externalPlayer);
        externalPlayer.PlayOneShot(sound.clip, sound.volume);
        Destroy(externalPlayer.gameObject, sound.clip.length);
    }

    public void Stop(SoundSet soundSet)
    {
        foreach (AudioSource source in availableSources)
        {
            // Stops only the source this set last used, and only while it still holds one of the
            // set's clips, so a source since reused by another set is left alone.
            if (soundSet.source != source)
            {
                continue;
            }

            foreach (Sound sound in soundSet.sounds)
            {
                if (source.clip == sound.clip)
                {
                    source.Stop();
                    break;
                }
            }
        }
    }

    public void StopAllSounds()
    {
        foreach (AudioSource source in availableSources)
        {
            source.Stop();
        }
    }
}
