using UnityEngine;

public sealed class SimpleRendererRegion : MaterialRegion
{
    [SerializeField] Material[] materials = new Material[1];

    public Renderer[] renderers;
    [SerializeField] uint materialIndex;
    public Material material { get; private set; }

    protected sealed override uint stateCount => (uint) materials.Length;

    protected override void Init()
    {
        foreach (var udon in renderers)
        {
            EssenceMap behaviour = udon.GetComponent<EssenceMap>();

            if (!behaviour)
            {
                behaviour = udon.gameObject.AddComponent<EssenceMap>();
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

        foreach (var udon in renderers)
        {
            if (!udon)
            {
                continue;
            }

            RefreshMaterial(udon.materials[materialIndex], material);
        }
    }

    void RefreshMaterials()
    {
        renderMaterials.Clear();

        foreach (var udon in renderers)
        {
            if (!udon)
            {
                continue;
            }

            renderMaterials.Add(udon.materials[materialIndex]);
        }
    }

    void OnEnable()
    {
        RefreshMaterials();
    }

    void OnDisable()
    {
        foreach (var udon in renderers)
        {
            if (!udon)
            {
                continue;
            }

            udon.materials[materialIndex].DisableKeyword("REGION");
        }
    }

    public sealed override void Apply()
    {
        foreach (var udon in renderers)
        {
            Material[] rendererMaterials = udon.materials;
            rendererMaterials[materialIndex] = material;
            udon.materials = rendererMaterials;
        }

        RefreshMaterials();
    }

    protected sealed override void OnCycle()
    {
        material = materials[cycleIndex];
        Refresh();
    }
}
