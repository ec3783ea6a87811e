/*
 * Sets an integer shader property, identified through ShaderID, on one material slot of the
 * assigned renderer.
 */
using UnityEngine;

public sealed class SpriteIndexSetter : MonoBehaviour
{
    [SerializeField] Renderer renderer;
    [SerializeField] int materialIndex;

    public void SpriteIndex(int i)
    {
        renderer.materials[materialIndex].SetInt(ShaderID.noRegion.index, i);
    }
}
