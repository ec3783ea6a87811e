/*
 * Fades audio sources to silence over unscaled time and then stops them, running the fade on the
 * global coroutine host from Utilities. A static map of fading sources keeps at most one fade per
 * source. The fade ends early when the source is destroyed or its clip changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AudioUtilities
{
    private static readonly Dictionary<AudioSource, Coroutine> fadings = new Dictionary<AudioSource, Coroutine>();

    /// <summary>
    /// Fades the source out over duration (real seconds), stops it and gives it back its volume.
    /// </summary>
    public static void FadingStop(AudioSource source, float duration)
    {
        if (!source)
        {
            return;
        }
        if (duration <= 0f || !source.isPlaying)
        {
            source.Stop();
            return;
        }
        // A source already fading keeps its running fade; this call's duration is ignored.
        if (fadings.ContainsKey(source))
        {
            return;
        }

        fadings[source] = Utilities.StartGlobalCoroutine(Fading(source, duration));
    }

    private static IEnumerator Fading(AudioSource source, float duration)
    {
        // Volume and clip are captured at the start so the fade can restore one and detect a
        // change of the other.
        float volume = source.volume;
        AudioClip clip = source.clip;
        float time = 0f;
        while (time < duration)
        {
            if (!source)
            {
                fadings.Remove(source);
                yield break;
            }
            if (source.clip != clip)
            {
                // something else plays on the source now: leave it alone
                fadings.Remove(source);
                yield break;
            }
            // Linear fade: with duration 2 and 0.5 seconds gone, volume is three quarters of the
            // original.
            source.volume = volume * (1f - time / duration);
            yield return null;
            // Unscaled time lets the fade finish while the game is paused through time scale.
            time += Time.unscaledDeltaTime;
        }

        if (source)
        {
            source.Stop();
            source.volume = volume;
        }
        fadings.Remove(source);
    }
}
