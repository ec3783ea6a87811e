// Stand-in for UnityEngine.Rendering's ShadowCastingMode; it gives the namespace that src/ imports (`using UnityEngine.Rendering;`) a type.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}
