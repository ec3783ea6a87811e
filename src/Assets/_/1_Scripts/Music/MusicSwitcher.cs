/*
 * Plays music on one AudioSource: an optional intro clip followed by an optional looping clip,
 * after fading out whatever is playing. Each request starts a SwitchingMusic coroutine. switching
 * holds the newest coroutine and switchingPrev the one it replaced, and the new coroutine stops
 * the old one around the fade. isFading is shared between the fade and the switch coroutines.
 * hearable marks that the latest switch has begun playing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent( typeof( AudioSource ) )]
public sealed class MusicSwitcher : MonoBehaviour {
	private AudioSource source;
	private AudioMixerGroup defaultGroup;

	public MusicRegion currentRegion { get; set; }

	private void Awake() {
		source = GetComponent<AudioSource>();
		defaultGroup = source.outputAudioMixerGroup;
	}

	private bool isFading;
	private bool hearable;

	private Coroutine switching, switchingPrev;

	/// <summary>
	/// Each frame this subtracts startVolume * deltaTime / fadeDuration, so the volume reaches zero
	/// after about fadeDuration seconds. For example, a start volume of 0.8 with a duration of 2
	/// and frames of 0.02 s loses 0.008 per frame, which takes 100 frames. The original volume is
	/// restored after Stop.
	/// </summary>
	private IEnumerator FadeOut( float fadeDuration ) {
		isFading = true;
		var startVolume = source.volume;
		while (source.volume > 0f) {
			source.volume -= startVolume * Time.deltaTime / fadeDuration;
			yield return null;
		}
		source.Stop();
		source.volume = startVolume;
		isFading = false;
	}

	private IEnumerator SwitchingMusic( MusicSettings settings, float fadeDuration ) {
		AudioClip start = null, loop = null;
		var volume = 0f;
		AudioMixerGroup group = null;
		var additionalStartTimes = new float[0];
		// Null settings leave no clips and a volume of 0, so the switch only fades out and resets
		// the mixer group.
		if (settings) {
			start = settings.start;
			loop = settings.loop;
			volume = settings.volume;
			group = settings.group;
			if (settings.additionalStartTimes != null) {
				additionalStartTimes = settings.additionalStartTimes;
			}
		}

		// When a fade is already running, the previous switch is stopped now so it cannot start
		// its clips once that fade ends.
		if (isFading && switchingPrev != null) {
			StopCoroutine( switchingPrev );
			switchingPrev = null;
		}

		// A new fade is started only if none is running; otherwise this coroutine waits on the
		// existing fade.
		if (source.isPlaying && !isFading) {
			StartCoroutine( FadeOut( fadeDuration ) );
		}

		while (isFading) {
			yield return null;
		}

		if (switchingPrev != null) {
			StopCoroutine( switchingPrev );
			switchingPrev = null;
		}

		hearable = false;
		yield return null;

		source.volume = volume;
		source.outputAudioMixerGroup = group ? group : defaultGroup;
		if (start) {
			hearable = true;
			source.clip = start;
			source.loop = false;
			source.Play();
			yield return new WaitForSeconds( start.length );
		}
		yield return null;

		if (loop) {
			hearable = true;
			source.clip = loop;
			source.loop = true;
			// Random.Range on ints excludes the upper bound. With two extra start times, chosen is
			// 0, 1 or 2; 0 leaves time untouched, and 1 uses additionalStartTimes[0].
			var chosen = Random.Range( 0, additionalStartTimes.Length + 1 );
			if (chosen > 0) {
				source.time = additionalStartTimes[chosen - 1];
			}
			source.Play();
		}
	}

	public void SwitchMusic( MusicSettings settings, float fadeDuration ) {
		// Returns without doing anything when the current region already uses these settings.
		if (currentRegion && currentRegion.GetSettings() == settings) {
			return;
		}

		ForceSwitchMusic( settings, fadeDuration );
	}

	public void ForceSwitchMusic( MusicSettings settings, float fadeDuration ) {
		// A switch that has not produced sound yet is cancelled outright. One that is already
		// audible is kept as switchingPrev and is stopped by the new coroutine.
		if (switching != null && !hearable) {
			StopCoroutine( switching );
		}

		switchingPrev = switching;
		switching = StartCoroutine( SwitchingMusic( settings, fadeDuration ) );
	}
}
