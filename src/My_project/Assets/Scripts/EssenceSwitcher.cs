/*
 * Swaps the current essences of two EssenceObjects when its own enabled flag is set.
 */
using UnityEngine;

public sealed class EssenceSwitcher : MonoBehaviour
{
    [SerializeField] private EssenceObject essence1 = null;
    [SerializeField] private EssenceObject essence2 = null;

    /// <summary>
    /// This serialized field hides the component's enabled property, so the switch checks this flag
    /// rather than whether the component is enabled.
    /// </summary>
    [SerializeField] private new bool enabled = false;

    public void SwitchEssences()
    {
        if (!enabled)
            return;

        var first = essence1.currentEssence;
        var second = essence2.currentEssence;

        // An object with no essence leaves the other object unchanged.
        if (first)
            essence2.TryChangeEssence(first);
        if (second)
            essence1.TryChangeEssence(second);
    }
}
