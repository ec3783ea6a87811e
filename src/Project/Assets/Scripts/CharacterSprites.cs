/*
 * Asset listing named sprite materials that CharacterRenderer.Play assigns to a character
 * renderer.
 */
using UnityEngine;
[System.Serializable]
public sealed class NamedSprite
{
    public string name;
    public Material material;
}
[CreateAssetMenu(menuName = "Dialog/Character Sprites")]
public sealed class CharacterSprites : ScriptableObject
{
    public NamedSprite[] sprites;
}
