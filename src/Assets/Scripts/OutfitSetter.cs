/*
 * Abstract base whose subclasses implement RefreshOutfit; it holds no state.
 */
using UnityEngine;

public abstract class OutfitSetter : MonoBehaviour
{
    public abstract void RefreshOutfit();
}
