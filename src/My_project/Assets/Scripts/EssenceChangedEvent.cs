/*
 * Fires onEssenceStart when the inventory's essence is the configured one and onEssenceEnd
 * otherwise. It checks once on enable and again on each inventory change.
 */
using UnityEngine;
using UltEvents;

public sealed class EssenceChangedEvent : MonoBehaviour
{
    [SerializeField] private Essence essence;
    [SerializeField] private UltEvent onEssenceStart = null;
    [SerializeField] private UltEvent onEssenceEnd = null;

    [SerializeField] private bool alwaysEnd = true;

    private bool started;

    private void OnEnable()
    {
        Inventory.AddEssenceChangedCallback(ChangeApply);
        ChangeApply();
    }

    private void OnDisable()
    {
        Inventory.RemoveEssenceChangedCallback(ChangeApply);
    }

    private void ChangeApply()
    {
        bool start = Inventory.essence == essence;

        // With alwaysEnd, one of the events fires on every notification, not just when the state
        // changes.
        if (alwaysEnd || started != start)
        {
            started = start;

            (Inventory.essence == essence ? onEssenceStart : onEssenceEnd).Invoke();
        }
    }
}
