/*
 * One plate of the Maya puzzle. A rolling cycler entering the trigger copies onto the plate the
 * material from the cycler's SimpleRendererRegion that targets this plate. The puzzle later calls
 * CheckMaterial to compare it with the target and colour the spotlight, and Reset restores the
 * starting material and turns the light off.
 */
using System;
using UnityEngine;

public sealed class MayaPlate : MonoBehaviour
{
    [SerializeField]
    private MayaPlatePuzzle mayaPuzzle;

    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField]
    private Material targetMaterial;

    [SerializeField]
    private Light lightSpot;

    private Material defaultMaterial;

    private void Start()
    {
        defaultMaterial = meshRenderer.material;
    }

    public bool CheckMaterial()
    {
        // Reading .material yields an instance whose name gains an " (Instance)" suffix, so the
        // check uses Contains rather than equality.
        bool correct = meshRenderer.material.name.Contains(targetMaterial.name);
        lightSpot.enabled = true;

        if (correct)
        {
            lightSpot.color = Color.green;
        }
        else
        {
            lightSpot.color = Color.red;
        }

        return correct;
    }

    public void Reset()
    {
        meshRenderer.material = defaultMaterial;
        lightSpot.enabled = false;
    }

    private void OnTriggerEnter(Collider col)
    {
        // The entering collider is a child; its parent must carry DynamicRollball for it to count
        // as the cycler.
        Transform parent = col.transform.parent;

        //check if object is a cycler
        if (parent && parent.GetComponent<DynamicRollball>())
            SetNewMaterial(col.gameObject);
    }

    private void SetNewMaterial(GameObject cycler)
    {
        SimpleRendererRegion rr = GetRenderRegion(cycler);

        //couldnt find renderer specific region effect component
        if (!rr) return;

        meshRenderer.material = rr.material;
    }

    private SimpleRendererRegion GetRenderRegion(GameObject cycler)
    {
        SimpleRendererRegion[] components = cycler.GetComponents<SimpleRendererRegion>();

        foreach (var c in components)
        {
            // Only the first renderer of each region is compared, so a region must list this plate
            // first to match.
            if (c.renderers[0] == meshRenderer)
                return c;
        }

        return null;
    }
}
