/*
 * Concrete Mappings<SoundSet> asset, creatable from the Audio create menu; it adds no members.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/Texture Sound Mappings")]
public sealed class TextureSoundMappings : Mappings<SoundSet> { }
