/*
 * Maps each essence to one of six side groups. SetSideColors turns on the side objects of that
 * essence, EnableColoredParticle recolours and plays a burst with the essence's material, and
 * SetColliders switches from this object's collider to the small cubes' mesh colliders. Lookups go
 * through GetColor, which matches the configured essences and falls back to yellow.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary> Stores the different cube parts and functions to alter them. </summary>
public sealed class CubeParts : MonoBehaviour
{
    [Serializable]
    private struct SideSettings
    {
        public Essence essence;
        /// <summary> The gameobjects at this side. </summary>
        public GameObject[] sides;
        /// <summary> The material of the side groups on this side. </summary>
        public Material material;
    }

    /// <summary>
    /// Internal key used to pick between the six side settings after GetColor has matched an
    /// essence.
    /// </summary>
    private enum SideColor
    {
        Red,
        Blue,
        Yellow,
        Green,
        Orange,
        White
    }

    [SerializeField]
    private ParticleSystem particles;
    [SerializeField]
    private SideSettings blue, yellow, white, orange, green, red;
    [SerializeField]
    private GameObject[] littleCubes;

    public void SetSideColors(Essence essence)
    {
        // Sides are only ever switched on, so applying the same essence again leaves the cube
        // unchanged.
        SetSidesActive(GetColorSides(essence));
    }

    public void EnableColoredParticle(Essence essence)
    {
        // The renderer's material is swapped before Play so the burst shows the essence's colour.
        particles.GetComponent<ParticleSystemRenderer>().material = GetColorMaterial(essence);
        particles.Play();
    }

    /// <summary>
    /// After this every small cube has its own mesh collider enabled and the outer collider is off.
    /// </summary>
    public void SetColliders()
    {
        foreach (var c in littleCubes)
        {
            c.GetComponent<MeshCollider>().enabled = true; 
        }
        
        GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Checks blue, white, red, green and orange in that order; any other essence, including null
    /// or one that matches none, counts as yellow, and if two settings share an essence the first
    /// in this order wins.
    /// </summary>
    private SideColor GetColor(Essence essence)
    {
        if (essence == blue.essence)
            return SideColor.Blue;
        if (essence == white.essence)
            return SideColor.White;
        if (essence == red.essence)
            return SideColor.Red;
        if (essence == green.essence)
            return SideColor.Green;
        if (essence == orange.essence)
            return SideColor.Orange;
        return SideColor.Yellow;
    }
    
    private GameObject[] GetColorSides(Essence essence)
    {
        var color = GetColor(essence);
        
        // All six enum values are handled, so default is reached only for a value outside the
        // enum.
        switch (color)
        {
            case SideColor.Red:
                return red.sides;
            case SideColor.Blue:
                return blue.sides;
            case SideColor.Green:
                return green.sides;
            case SideColor.Orange:
                return orange.sides;
            case SideColor.White:
                return white.sides;
            case SideColor.Yellow:
                return yellow.sides;
            default:
                return null;
        }
    }

    private Material GetColorMaterial(Essence essence)
    {
        var color = GetColor(essence);
        
        switch (color)
        {
            case SideColor.Red:
                return red.material;
            case SideColor.Blue:
                return blue.material;
            case SideColor.Green:
                return green.material;
            case SideColor.Orange:
                return orange.material;
            case SideColor.White:
                return white.material;
            case SideColor.Yellow:
                return yellow.material;
            default:
                return null;
        }
    }

    private void SetSidesActive(GameObject[] sides)
    {
        // Expects a configured array; every object in it is activated.
        foreach (var side in sides)
        {
            side.SetActive(true);
        }
    }
}
