/*
 * Switches the renderer between an idle and a flying material, one public method for each.
 */
using UnityEngine;

public sealed class EuleAnimation : MonoBehaviour
{
    [SerializeField]
    private Material idleMaterial;
    [SerializeField]
    private Material flyingMaterial;
    [SerializeField]
    private MeshRenderer rend;

    public void Setflying()
    {
        rend.material = flyingMaterial;
    }

    public void SetIdle()
    {
        rend.material = idleMaterial;
    }
}
