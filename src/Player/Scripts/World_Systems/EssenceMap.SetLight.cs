using UnityEngine;

public sealed partial class EssenceMap
{
    /// <summary>Lights (1) or darkens (0) the texture at textureIndex of the material, in or outside the region.</summary>
    private static void SetLight(Material material, int textureIndex, bool inRegion, int light)
    {
        var properties = inRegion ? MaterialFocuser.regionFocusProperties : MaterialFocuser.focusProperties;
        properties.Apply(material, textureIndex, light);
    }
}
