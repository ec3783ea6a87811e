/*
 * Collects this object's SphereRegion components and trigger sphere colliders, and draws one
 * border per collider under an instantiated force-field controller. Start builds the borders after
 * waiting on Utilities.yieldFixedUpdate. Update then matches each border's scale and position to
 * its collider, and can grow every collider's radius at growSpeed. Enabling and disabling toggles
 * the borders, destruction removes the controller, and Clear shrinks the colliders to zero and
 * reapplies the regions.
 */
using System;
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public sealed class RegionProperties : MonoBehaviour
{
    public SphereRegion[] regions { get; private set; }
    private ForceFieldController borderController;
    private Transform[] borders;

    /// <summary>
    /// If left empty, Awake fills it with this object's trigger SphereColliders. Borders are
    /// matched to it by index.
    /// </summary>
    public SphereCollider[] colliders = new SphereCollider[0];
    /// <summary>
    /// Update sets collider radii to growSize only while this is true.
    /// </summary>
    [HideInInspector] public bool updateColliderScale = false;

    [SerializeField] private bool useBorder = true;

    /// <summary>
    /// Replaced by PlayerInfo.settings.essenceVisuals when the borders are created.
    /// </summary>
    public Visuals visuals { get; set; } = new Visuals();
    /// <summary>
    /// Both this and useBorder must be true for borders to be built and updated.
    /// </summary>
    public bool useBorders { get; set; } = true;

    #region Borders Visuals

    [SerializeField] private Material customBorderMaterial = null;
    [SerializeField] private bool useCustomBorderGradientRamp = false;
    [SerializeField] private Gradient customBorderGradientRamp = null;

    #endregion

    #region Update Scale

    public float growSpeed = 0;
    /// <summary>
    /// Accumulated radius, applied to all colliders: growSpeed 2 adds 2 units per second.
    /// </summary>
    private float growSize = 0;

    #endregion

    [Serializable]
    public sealed class Visuals
    {
        public float borderSize = 0f;
        public Color borderColor = new Color(0f, 0.5f, 1f);
        public bool borderBlur = true;
    }

    private void Awake()
    {
        regions = GetComponents<SphereRegion>();
        if (colliders.Length == 0)
            colliders = Array.FindAll(GetComponents<SphereCollider>(), collider => collider.isTrigger);
    }

    private IEnumerator Start()
    {
        // Border setup waits on Utilities.yieldFixedUpdate before reading PlayerInfo.settings.
        yield return Utilities.yieldFixedUpdate;

        if (useBorder && useBorders)
        {
            borderController = Instantiate(PlayerInfo.settings.essenceBorderController);
            if (customBorderMaterial)
            {
                borderController.materialLayers = new Material[] { customBorderMaterial };
            }
            if (useCustomBorderGradientRamp)
            {
                borderController.procedrualGradientRamp = customBorderGradientRamp;
            }
            // Borders are parented under the controller's getRenderersInChildren transform.
            var parent = borderController.getRenderersInChildren.transform;

            // One border per collider, so border i tracks collider i. Colliders added after Start
            // get no border.
            borders = new Transform[colliders.Length];
            for (uint i = 0; i < colliders.Length; i++)
                borders[i] = Instantiate(PlayerInfo.settings.essenceBorder, parent).transform;

            visuals = PlayerInfo.settings.essenceVisuals;
        }
    }

    private void Update()
    {
        if (updateColliderScale)
        {
            // With growSpeed 0 the radius stays at growSize, but all colliders are still set to
            // it.
            if (growSpeed != 0) growSize += growSpeed * Time.deltaTime;
            foreach (var collider in colliders)
                if (collider) collider.radius = growSize;
        }

        if (useBorder && useBorders && borders != null)
        {            
            for (int i = 0; i < colliders.Length; i++)
            {
                if (i < borders.Length && borders[i])
                {
                    SphereCollider collider = colliders[i];
                    // A missing, disabled or inactive collider gets a zero-scale border.
                    bool enabled = collider && collider.enabled && collider.gameObject.activeInHierarchy;
                    borders[i].localScale = enabled ? Vector3.one * collider.radius : Vector3.zero;
                    // The border sits at the collider's world center: its transform position plus
                    // center rotated by its rotation, with center not scaled.
                    borders[i].position = collider ? collider.transform.position + collider.transform.rotation * collider.center : Vector3.zero;
                }
            }
        }
    }

    private void SetBordersActive(bool active)
    {
        // Before Start creates the borders, borders is null and nothing happens.
        if (borders != null)
            foreach (var border in borders)
                if (border) border.gameObject.SetActive(active);
    }

    private void OnEnable() => SetBordersActive(true);
    private void OnDisable() => SetBordersActive(false);

    private void OnDestroy()
    {
        if (borderController) Destroy(borderController.gameObject);
    }

    /// <summary>
    /// Sets every collider radius and the growth to zero, then calls Apply on each SphereRegion.
    /// </summary>
    public void Clear()
    {
        foreach (var collider in colliders)
            collider.radius = 0;

        growSize = 0;
        growSpeed = 0;

        for (int i = 0; i < regions.Length; ++i) regions[i].Apply();
    }
}
