/*
 * Material region that cycles one material slot, materialIndex, across a set of renderers using
 * the materials array. Init tags every renderer with an EssenceMap pointing back here. OnCycle
 * picks the material for cycleIndex, and Refresh passes each renderer's slot material together
 * with it to RefreshMaterial. renderMaterials mirrors those slot materials and is rebuilt on
 * enable and after Apply writes the chosen material into every renderer.
 */
using UnityEngine;

public sealed class SimpleRendererRegion : MaterialRegion
{
    [SerializeField] Material[] materials = new Material[1];

    public Renderer[] renderers;
    [SerializeField] uint materialIndex;
    public Material material { get; private set; }

    /// <summary>
    /// One state per configured material.
    /// </summary>
    protected sealed override uint stateCount => (uint) materials.Length;

    protected override void Init()
    {
        foreach (var renderer in renderers)
        {
            EssenceMap behaviour = renderer.GetComponent<EssenceMap>();

            // An existing EssenceMap is reused so the component is not duplicated.
            if (!behaviour)
            {
                behaviour = renderer.gameObject.AddComponent<EssenceMap>();
            }

            behaviour.region = this;
        }
    }

    protected sealed override void Refresh()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        foreach (var renderer in renderers)
        {
            if (!renderer)
            {
                continue;
            }

            RefreshMaterial(renderer.materials[materialIndex], material);
        }
    }

    void RefreshMaterials()
    {
        renderMaterials.Clear();

        foreach (var renderer in renderers)
        {
            if (!renderer)
            {
                continue;
            }

            renderMaterials.Add(renderer.materials[materialIndex]);
        }
    }

    void OnEnable()
    {
        RefreshMaterials();
    }

    void OnDisable()
    {
        foreach (var renderer in renderers)
        {
            if (!renderer)
            {
                continue;
            }

            // Turns off the REGION keyword on each slot material while this region is disabled.
            renderer.materials[materialIndex].DisableKeyword("REGION");
        }
    }

    public sealed override void Apply()
    {
        foreach (var renderer in renderers)
        {
            // renderer.materials returns an array copy, which must be assigned back for the change
            // to take effect.
            Material[] rendererMaterials = renderer.materials;
            rendererMaterials[materialIndex] = material;
            renderer.materials = rendererMaterials;
        }

        RefreshMaterials();
    }

    protected sealed override void OnCycle()
    {
        material = materials[cycleIndex];
        Refresh();
    }
}
