using UnityEngine;

/// <summary>
/// One combination of essences that solves a MultiEssenceAction: ids[i] is the essence its essences[i] must hold.
/// </summary>
public sealed class MultiEssenceList : MonoBehaviour
{
    public Essence[] ids = new Essence[0];
}
