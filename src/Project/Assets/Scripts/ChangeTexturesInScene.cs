/*
 * Switches material textures across the loaded scene, inactive objects included, between each
 * texture set's original or alternative textures and an 8x8 point-filtered pixel version. Setting
 * pixelmodeActive or calling TogglePixelmode runs ApplyTextures, which visits the materials of
 * EssenceChange components reached from EssenceChangeable objects and then every renderer
 * material. For each of four texture slots, the current texture is mapped to a set through
 * Inventory.textureMappings, or matched against one given set, and RefreshIndex picks the texture
 * to show. Before the pixel texture goes in, the replaced variant's number is written to an int
 * property of the material so that switching back restores the same variant.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
public static class ChangeTexturesInScene
{
    /// <summary>
    /// Public backing field; assigning it directly skips the property and so applies no textures.
    /// </summary>
    public static bool _pixelmodeActive;
    /// <summary>
    /// When true, pixel mode applies to every set without checking the savegame's activated
    /// entries.
    /// </summary>
    public static bool showAlways;
    public static bool pixelmodeActive
    {
        get => _pixelmodeActive;
        set
        {
            // Returning on an unchanged value avoids a full scene scan.
            if (_pixelmodeActive == value)
            {
                return;
            }
            _pixelmodeActive = value;
            ApplyTextures();
        }
    }
    public static void TogglePixelmode()
    {
        // Unlike the setter, this always rescans the scene after flipping the flag.
        Utilities.Toggle(ref _pixelmodeActive);
        ApplyTextures();
    }
    /// <summary>
    /// Blits the texture into a square render texture, makes it active and reads it back into an
    /// RGB24 texture without mipmaps; size 8 gives 64 pixels.
    /// </summary>
    public static Texture2D Resize(Texture texture, int size)
    {
        var rt = new RenderTexture(size, size, 8);
        RenderTexture.active = rt;
        Graphics.Blit(texture, rt);
        Texture2D rvalue = new(size, size, TextureFormat.RGB24, false);
        rvalue.ReadPixels(new Rect(0, 0, size, size), 0, 0);
        rvalue.Apply();
        // Point filtering keeps the pixels blocky when the small texture is stretched over a
        // surface.
        rvalue.filterMode = FilterMode.Point;
        return rvalue;
    }
    /// <summary>
    /// The pixel texture is shown only when pixel mode is on and either showAlways is set or the
    /// savegame lists this set as activated; otherwise a shown pixel texture is reverted.
    /// </summary>
    private static void RefreshIndex(Material mat, Texture tex, int id, int texId, uint textureIndex)
    {
        var set = Inventory.textureSets[(int)textureIndex];
        if (pixelmodeActive && (showAlways || Savegame.self.activated.Contains(18, textureIndex)))
        {
            if (set.pixel)
            {
                // Variant numbering: 0 means the original and i + 1 means alternative[i], so
                // alternative[2] is stored as 3.
                if (set.original == tex)
                {
                    mat.SetInt(texId, 0);
                }
                else
                {
                    // If tex matches no variant, for example when it already is the pixel texture,
                    // the stored number is left as it was.
                    var count = set.alternative.Length;
                    for (var i = 0; i < count; i ++)
                    {
                        if (set.alternative[i] == tex)
                        {
                            mat.SetInt(texId, i + 1);
                        }
                    }
                }
                mat.SetTexture(id, set.pixel);
            }
            else
            {
                // First use of this set: build its pixel texture, register it so later scans map
                // it back to this set, then recurse to apply it.
                var newTex = Resize(set.original, 8);
                Inventory.textureMappings.Add(newTex, textureIndex);
                set.pixel = newTex;
                RefreshIndex(mat, tex, id, texId, textureIndex);
            }
        }
        else
        {
            // Only materials currently showing this set's pixel texture are reverted; any other
            // texture is left alone.
            if (set.pixel != tex)
            {
                return;
            }
            var index = mat.GetInt(texId);
            // Restores the variant recorded earlier; a stored 2 gives back alternative[1].
            mat.SetTexture(id, index == 0 ? set.original : set.alternative[index - 1]);
        }
    }
    private static void SetChangedTexture(Material mat, int id, int texId, uint textureCount)
    {
        if (!mat.HasProperty(id))
        {
            return;
        }
        var tex = mat.GetTexture(id);
        if (!tex)
        {
            return;
        }
        // Textures missing from the mapping are ignored, as are sets whose index is at or above
        // the collected count.
        if (Inventory.textureMappings.TryGetValue(tex, out uint infoIndex))
        {
            if (infoIndex >= textureCount)
            {
                return;
            }
            RefreshIndex(mat, tex, id, texId, infoIndex);
        }
    }
    private static void SetChangedTextureAt(Material mat, int id, int texId, uint textureIndex)
    {
        if (!mat.HasProperty(id))
        {
            return;
        }
        var tex = mat.GetTexture(id);
        if (!tex)
        {
            return;
        }
        var set = Inventory.textureSets[(int)textureIndex];
        // Acts only when the slot holds the original, the pixel texture or one of the alternatives
        // of this one set.
        if (tex != set.original && tex != set.pixel)
        {
            if (!set.alternative.Contains(tex))
            {
                return;
            }
        }
        RefreshIndex(mat, tex, id, texId, textureIndex);
    }
    private static void ChangeMaterialTextures(Material mat, uint textureCount)
    {
        // Materials using these two sprite shaders are skipped in the all-sets path only.
        if (mat.shader.name == "Riverside/Sprite")
        {
            return;
        }
        if (mat.shader.name == "Riverside/SpriteTransparent")
        {
            return;
        }
        // Each call pairs a texture property with the int property that stores that slot's variant
        // number.
        SetChangedTexture(mat, ShaderID.noRegion.mainTex, ShaderID.mainTexId, textureCount);
        SetChangedTexture(mat, ShaderID.noRegion.secondTex, ShaderID.secondTexId, textureCount);
        SetChangedTexture(mat, ShaderID.noRegion.thirdTex, ShaderID.thirdTexId, textureCount);
        SetChangedTexture(mat, ShaderID.noRegion.fourthTex, ShaderID.fourthTexId, textureCount);
    }
    private static void ChangeMaterialTexturesAt(Material mat, uint textureIndex)
    {
        SetChangedTextureAt(mat, ShaderID.noRegion.mainTex, ShaderID.mainTexId, textureIndex);
        SetChangedTextureAt(mat, ShaderID.noRegion.secondTex, ShaderID.secondTexId, textureIndex);
        SetChangedTextureAt(mat, ShaderID.noRegion.thirdTex, ShaderID.thirdTexId, textureIndex);
        SetChangedTextureAt(mat, ShaderID.noRegion.fourthTex, ShaderID.fourthTexId, textureIndex);
    }
    public static void ApplyTextures()
    {
        // The collected count bounds which set indices may change; sets at or beyond it stay as
        // they are.
        var numberOfTextures = Pixelbear.CollectCount();
        // Passing true includes inactive objects, so hidden materials are changed as well.
        var components = Object.FindObjectsOfType<EssenceChangeable>(true);
        foreach (var component in components)
        {
            if (!component.changes)
            {
                continue;
            }
            var components2 = component.changes.GetComponents<EssenceChange>();
            foreach (var component2 in components2)
            {
                foreach (var mat in component2.materials)
                {
                    if (mat)
                    {
                        ChangeMaterialTextures(mat, numberOfTextures);
                    }
                }
            }
        }
        var renderers = Object.FindObjectsOfType<Renderer>(true);
        foreach (var renderer in renderers)
        {
            foreach (var mat in renderer.materials)
            {
                ChangeMaterialTextures(mat, numberOfTextures);
            }
        }
    }
    /// <summary>
    /// Same scene walk as ApplyTextures, limited to one set, and does nothing if that set's index
    /// is not below the collected count.
    /// </summary>
    public static void ApplyTextures(uint textureIndex)
    {
        var numberOfTextures = Pixelbear.CollectCount();
        if (textureIndex >= numberOfTextures)
        {
            return;
        }
        var components = Object.FindObjectsOfType<EssenceChangeable>(true);
        foreach (var component in components)
        {
            if (!component.changes)
            {
                continue;
            }
            var components2 = component.changes.GetComponents<EssenceChange>();
            foreach (var component2 in components2)
            {
                foreach (var mat in component2.materials)
                {
                    if (mat)
                    {
                        ChangeMaterialTexturesAt(mat, textureIndex);
                    }
                }
            }
        }
        var renderers = Object.FindObjectsOfType<Renderer>(true);
        foreach (var renderer in renderers)
        {
            foreach (var mat in renderer.materials)
            {
                ChangeMaterialTexturesAt(mat, textureIndex);
            }
        }
    }
}
