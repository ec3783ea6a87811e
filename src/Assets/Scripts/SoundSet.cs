/*
 * Asset holding the sounds to pick from, plus a loop flag and mixer group; SoundPlayer sets source
 * when it plays this set.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "Audio/Sound Set")]
public sealed class SoundSet : ScriptableObject
{
    public bool loop;
    public AudioMixerGroup mixerGroup;
    public Sound[] sounds;

    public AudioSource source { get; set; }

    /// <summary>
    /// Draws from every index except the last one played: Range covers 0 to Length-2, then any
    /// index at or above lastSound shifts up by one. With 3 sounds and lastSound 1, a draw of 0
    /// stays 0 and a draw of 1 becomes 2. An empty set returns null and leaves lastSound unchanged.
    /// </summary>
    public Sound RandomSound(ref uint lastSound)
    {
        uint index = 0;
        switch (sounds.Length)
        {
            case 0:
                return null;
            case 1:
                break;
            default:
                index = (uint)Random.Range(0, sounds.Length - 1);
                if (index >= lastSound)
                {
                    index++;
                }
                break;
        }
        lastSound = index;
        return sounds[index];
    }
}
