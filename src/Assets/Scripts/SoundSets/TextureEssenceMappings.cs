/*
 * Concrete Mappings<Essence> asset, creatable from the Essences create menu; it adds no members.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Essences/Texture Essence Mappings")]
public sealed class TextureEssenceMappings : Mappings<Essence> { }
