/*
 * Puts an object into a final, inert state: it optionally swaps in final materials, then clears
 * the EssenceObject changes and turns off its collider.
 */
using UnityEngine;

public sealed class DisableEssence : MonoBehaviour
{
    [SerializeField]
    private Material[] finalMaterials;

    public void Disable()
    {
        GetComponent<EssenceObject>().changes = null;
        GetComponent<Collider>().enabled = false;
    }

    public void SetMaterial()
    {
        // An empty array keeps the current materials.
        if (finalMaterials.Length > 0)
            GetComponent<Renderer>().materials = finalMaterials;
    }

    public void SetFinalMaterial()
    {
        SetMaterial();
        Disable();
    }
}
