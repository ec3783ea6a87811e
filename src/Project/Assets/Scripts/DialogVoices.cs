/*
 * Serializable voice settings: named sets pairing a mixer group and volume with named voices, each
 * a clip list with pitch and volume, plus a record tying a character to a voice and a byte index.
 */
using UnityEngine;
[System.Serializable]
public sealed class DialogVoiceSet
{
    public string name;
    public UnityEngine.Audio.AudioMixerGroup group;
    [Range(0, 1)]
    public float volume;
    public DialogVoice[] voices;
}
[System.Serializable]
public sealed class DialogVoice
{
    public string name;
    public AudioClip[] clips;
    [Range(-3, 3)]
    public float pitch = 1;
    [Range(0, 1)]
    public float volume = 1;
    }
public sealed class CharacterVoice
{
    public string character;
    public string voice;
    public byte index;
    public CharacterVoice(string character, string voice, byte index)
    {
        this.character = character;
        this.voice = voice;
        this.index = index;
    }
}
