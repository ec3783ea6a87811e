/*
 * Plays clips from an array through an AudioSource, either by index or at random, avoiding the
 * last two picks when there are enough clips. Start records the source's pitch and volume so that
 * ResetPitch and FadeOut can restore them, while PlayClipPitch raises the pitch by 0.25 on each
 * call. The static coroutines fade out or delay playback and set cr_running on the given PlayAudio
 * while they run. A caller has to start them with StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public sealed class PlayAudio : MonoBehaviour
{
    public AudioSource source;

    [SerializeField]
    private AudioClip[] audioClipArray;

    private int secondLastClipIndex = -1;
    private int lastClipIndex = -1;
    private AudioClip RandomClip()
    {
        // Wenn no clips da sind, kann man nichts machen
        if (audioClipArray.Length == 0)
            return null;

        // Wenn nur ein Clip da ist, gibt es keine Optionen
        if (audioClipArray.Length == 1)
            return audioClipArray[0];

        // Generiere einen Index, der sich von den letzten beiden unterscheidet
        int index = (lastClipIndex + Random.Range(1, audioClipArray.Length)) % audioClipArray.Length;
        // The first draw always skips lastClipIndex. This step moves off secondLastClipIndex, and
        // the next step moves off lastClipIndex again if the shift landed on it. With 3 clips,
        // last 1 and second last 2, a first draw of 2 becomes 0.
        index = (index + (index == secondLastClipIndex ? 1 : 0)) % audioClipArray.Length;
        index = (index + (index == lastClipIndex ? 1 : 0)) % audioClipArray.Length;

        // The history shifts only when a clip is actually picked, so the empty and one-clip
        // returns leave it untouched.
        secondLastClipIndex = lastClipIndex;
        lastClipIndex = index;

        return audioClipArray[index];
    }

    [HideInInspector]
    public bool cr_running = false;
    private float startingPitch = 1f;
    private float startingVolume = 1f;
    /// <summary>
    /// Pitch added by each PlayClipPitch call: three calls starting from 1 give 1.75.
    /// </summary>
    private float increment = 0.25f;
    void Start()
    {
        startingPitch = source.pitch;
        startingVolume = source.volume;
    }
    public void PlayClipNoOverlap()
    {
        // Skips the call while the source is still playing anything, so rapid calls do not stack
        // clips.
        if(!source.isPlaying)
            source.PlayOneShot(RandomClip());
    }

    // Spielt einen zuffälligen Clip mit steigender Tonhöhe
    public void PlayClipPitch()
    {
        // Sucht aus Liste raus und spielt ihn
        source.PlayOneShot(RandomClip());
        // Erhöht um den angegebenen Wert
        source.pitch += increment;
    }

    // Setzt den Pitch auf den Standardwert des Componenten zurück
    public void ResetPitch()
    {
        // Restores the pitch captured in Start, not a fixed default.
        source.pitch = startingPitch;
    }
    public void StopClip()
    {
        source.Stop();
    }
    public static IEnumerator FadeOut(AudioSource audioSource, float FadeTime, PlayAudio source, float WaitTime = 0f)
    {
        source.cr_running = true;
        float startVolume = audioSource.volume;

        yield return new WaitForSeconds(WaitTime);

        while (audioSource.volume > 0)
        {
            // Each frame removes the share of the start volume that matches that frame's time, so
            // the volume reaches 0 after about FadeTime seconds. From 0.8 over 2 s with 0.02 s
            // frames, that is 0.008 per frame.
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
            yield return null;
        }
        audioSource.Stop();
        // After stopping, restores the volume recorded in the PlayAudio's Start rather than
        // startVolume.
        audioSource.volume = source.startingVolume;
        source.cr_running = false;
    }

    public static IEnumerator FadeOutForSeconds(AudioSource audioSource, float FadeTime, PlayAudio source, float WaitTime)
    {

        source.cr_running = true;
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0)
        {
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;

            yield return null;
        }
        // Unlike FadeOut, the wait comes after the fade and the source is not stopped. The volume
        // goes back to its level at the start of this coroutine.
        yield return new WaitForSeconds(WaitTime);
        audioSource.volume = startVolume;
        source.cr_running = false;
    }
    public void PlayClip(uint index)
    {
        source.PlayOneShot(audioClipArray[index]);
    }
    public void PlayClip(int index) => PlayClip((uint)index);
    public void PlayClip() => source.PlayOneShot(RandomClip());

    public void MuteAudio()
    {
        // Toggles mute, so a second call unmutes. A source at volume 0 is left as it is.
        if(source.volume != 0)
        {
            source.mute = !source.mute;
        }
    }	
    public void UnMuteAudio()
    {
        // Only ever clears mute, never sets it.
        if (source.mute)
        {
            source.mute = !source.mute;
        }
    }
    public static IEnumerator PlayAfterSeconds(int Nummer, float Seconds, PlayAudio audio)
    {
        audio.cr_running = true;
        AudioClip newClip = audio.audioClipArray[Nummer];
        // Plays through the AudioSource found on the PlayAudio's own object rather than through
        // its source field.
        AudioSource source = audio.GetComponent<AudioSource>();
        yield return new WaitForSeconds(Seconds);
        // If the source is busy when the delay ends, the clip is dropped, not queued. Otherwise
        // cr_running stays true until the clip's length has passed.
        if (!source.isPlaying)
        {
            source.PlayOneShot(newClip);
            yield return new WaitForSeconds(newClip.length);
        }
        audio.cr_running = false;
    }

}
