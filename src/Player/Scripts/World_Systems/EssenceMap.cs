/*
 * Maps a hit point on a mesh, given as triangleIndex and textureCoord set by the caller, to an
 * essence, and lights the texture that was hit while it is focused. ScannableEssence has to run
 * before Focus: it picks the material of the hit submesh and a texture index within it. Focus then
 * compares those indices with the ones it lit last time, turns the old texture off and the new one
 * on. Unfocus turns off the last lit texture and resets both texture indices to -1.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer), typeof(MeshFilter))]
public sealed partial class EssenceMap : MonoBehaviour, EssenceScannable
{
    #region Properties

    public MaterialRegion region { get; set; }
    public SphereRegion sphereRegion => region;
    public Vector2 textureCoord{ get; set; }
    public int triangleIndex{ get; set; }

    #endregion

    #region Attributes

    private int previousMaterialIndex;
    /// <summary>
    /// -1 means no texture is lit yet, so the first Focus has nothing to turn off.
    /// </summary>
    private int previousTextureIndex = -1;
    private int materialIndex;
    private int textureIndex;
    private bool inRegion;
    new private Renderer renderer;
    private Mesh mesh;
    
    #endregion
    #region Methods

    private void Awake()
    {
        renderer = GetComponent<Renderer>();
        mesh = GetComponent<MeshFilter>().mesh;
    }

    public void Focus(bool region)
    {
        // Lights change only when the target changes; repeated Focus calls on the same material
        // and texture make no SetLight calls.
        if(materialIndex != previousMaterialIndex || textureIndex != previousTextureIndex)
        {
            if(previousTextureIndex >= 0)
                SetLight(renderer.materials[previousMaterialIndex], previousTextureIndex, inRegion, 0);
            if(textureIndex >= 0)
                SetLight(renderer.materials[materialIndex], textureIndex, region, 1);
        }

        previousMaterialIndex = materialIndex;
        previousTextureIndex = textureIndex;
        // Stored so that the later call that turns this texture off passes the same region flag
        // that was used to light it.
        inRegion = region;
    }
    public Essence ScannableEssence(bool inRegion)
    {
        // With a single submesh materialIndex is never reassigned and keeps its last value, 0 at
        // start.
        if(mesh.subMeshCount > 1)
        {
            var idx = PlayerUtilities.GetSubmeshIndex(triangleIndex, mesh);
            // On failure materialIndex keeps its previous value, so the texture lookup below uses
            // the last material.
            if(idx == -1)
                Debug.LogError("Cannot get submesh index of " + mesh.name + " on " + name);
            else
                materialIndex = idx;
        }

        textureIndex = Utilities.GetTextureIndex(renderer.materials[materialIndex], textureCoord);
        return PlayerInfo.GetEssenceMapping(Utilities.GetTexture(renderer.materials[materialIndex], textureIndex, inRegion));
    }
    public void OnScan() {}
    string EssenceScannable.name => name;
    public void Unfocus()
    {
        if(previousTextureIndex < 0)
			return;
        // Unity's bool check on the renderer is false once it is destroyed, so nothing is turned
        // off then.
        if(!renderer)
            return;
        SetLight(renderer.materials[previousMaterialIndex], previousTextureIndex, inRegion, 0);
        previousMaterialIndex = materialIndex;
        // With both indices at -1, a later Focus without a new scan sees no change and does not
        // turn anything off twice.
        previousTextureIndex = textureIndex = -1;
    }
    #endregion
}
