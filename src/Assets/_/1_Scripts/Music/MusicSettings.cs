using UnityEngine;
using UnityEngine.Audio;

// The music of a region: an optional start clip played once, then a loop (entered at one of the additional start times, or at 0).
[CreateAssetMenu( menuName = "Audio/Music Settings" )]
public sealed class MusicSettings : ScriptableObject {
	public AudioClip start;
	public AudioClip loop;
	public float volume = 1f;
	public AudioMixerGroup group;
	public float[] additionalStartTimes;
}
