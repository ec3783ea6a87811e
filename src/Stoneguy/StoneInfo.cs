using UnityEngine;

// A stone of Stoneguy's stack, with its offset while it falls into place.
public struct StoneInfo
{
    public GameObject stone;
    /// <summary>
    /// A struct is copied on assignment, so changing a copy's offset leaves the original unchanged.
    /// </summary>
    public float localOffset;
}
