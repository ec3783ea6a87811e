/*
 * Swaps textures on all child renderers between originals and their replacements. Forward and
 * reverse maps are static, so every TextureArea shares them, and each instance adds its inspector
 * pairs to them in Awake. ToggleTextures flips useMappedTextures and rewrites three texture slots
 * of each material, using the forward map when it is on and the reverse map when it is off.
 */
using System.Collections.Generic;
using UnityEngine;
#nullable disable
public sealed class TextureArea : MonoBehaviour
{
  public static Dictionary<Texture, Texture> textureMappings = new Dictionary<Texture, Texture>();
  public static Dictionary<Texture, Texture> textureUnmappings = new Dictionary<Texture, Texture>();
  [SerializeField]
  private TextureArea.CustomTexture[] customTextures;

  public bool useMappedTextures { get; private set; }

  public void ToggleTextures()
  {
    this.useMappedTextures = !this.useMappedTextures;
    this.ChangeTextures();
  }

  public void SetTextureMapping(Texture original, Texture mapping)
  {
    // original must already be in textureMappings, or the indexer throws, and mapping must not yet
    // be a reverse key, or Add throws. The old reverse entry is removed first, so toggling back
    // still finds original.
    TextureArea.textureUnmappings.Remove(TextureArea.textureMappings[original]);
    TextureArea.textureMappings[original] = mapping;
    TextureArea.textureUnmappings.Add(mapping, original);
  }

  public void SetTextureMappingAt(uint index, Texture mapping)
  {
    Texture texture = this.customTextures[(int) index].texture;
    Texture key = this.customTextures[(int) index].mapping;
    TextureArea.textureUnmappings.Remove(key);
    TextureArea.textureMappings[texture] = mapping;
    TextureArea.textureUnmappings.Add(mapping, texture);
  }

  private void Awake()
  {
    foreach (TextureArea.CustomTexture customTexture in this.customTextures)
    {
      TextureArea.textureMappings[customTexture.texture] = customTexture.mapping;
      TextureArea.textureUnmappings[customTexture.mapping] = customTexture.texture;
    }
  }

  private void ChangeTexture(Material material, string name)
  {
    if (!material.HasProperty(name))
      return;
    Texture texture = material.GetTexture(name);
    if (!texture)
      return;
    Texture replacement = null;
    Dictionary<Texture, Texture> dictionary = this.useMappedTextures ? TextureArea.textureMappings : TextureArea.textureUnmappings;
    // Textures not found in the chosen map are left unchanged.
    if (!dictionary.TryGetValue(texture, out replacement))
      return;
    material.SetTexture(name, replacement);
  }

  private void ChangeTextures()
  {
    foreach (Renderer renderer in this.gameObject.GetComponentsInChildren<Renderer>())
    {
      // Renderer.materials returns per-renderer material instances, so shared materials on other
      // objects are not changed.
      foreach (Material material in renderer.materials)
      {
        this.ChangeTexture(material, "_MainTex");
        this.ChangeTexture(material, "_SecondTex");
        this.ChangeTexture(material, "ThirdTex");
      }
    }
  }

  [System.Serializable]
  public sealed class CustomTexture
  {
    public Texture texture;
    public Texture mapping;
  }
}
