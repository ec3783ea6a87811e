/*
 * Applies one material to each listed renderer when HalfpipeController's Setup calls it.
 */
using UnityEngine;

public sealed class HalfpipeTextureChange : MonoBehaviour
{
  [SerializeField] Renderer[] renderers;

  public void SetMaterial(Material material) {
    foreach (var renderer in renderers) {
      renderer.material = material;
    }
  }

}
