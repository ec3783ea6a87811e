/*
 * Holds the EssenceChange components an object can switch between and applies one at a time to the
 * object's gathered components. Init must run first: it stores the owning EssenceObject, fills the
 * component lists and reads essenceChanges from the changes object. ChangeEssence undoes the
 * previous change before applying the new one. It returns the reset time for an auto-resetting
 * change and -1 otherwise.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class EssenceChangeable : MonoBehaviour
{
    public GameObject changes;
    [SerializeField] protected bool hideNear = false;
    public EssenceChange.Components components;
    public Renderer[] renderers;
    public EssenceChange[] essenceChanges = new EssenceChange[0];
    [SerializeField, HideInInspector] public EssenceObject essenceObject;

    /// <summary>
    /// Last change applied by ChangeEssence; it is unapplied before the next change is applied.
    /// </summary>
    private EssenceChange recentChange = null;

    public void ChangeHideState(bool hideNear)
    {
        this.hideNear = hideNear;
    }

    public void Init(EssenceObject essenceObject)
    {
        this.essenceObject = essenceObject;

        components.Init(gameObject);

        if (renderers.Length == 0)
            renderers = components.renderers;

        if (changes)
            essenceChanges = changes.GetComponents<EssenceChange>();
    }

    public bool IsEssenceChangeable(Essence newKind)
    {
        if (newKind == null)
            return true;
        // A null kind counts as changeable. Otherwise the found component converts to a bool
        // through Unity's object conversion, so no match gives false.
        return System.Array.Find(essenceChanges, (change) => change.kind == newKind);
    }

    public bool IsEssenceChangeable()
    {
        return essenceChanges.Length != 0;
    }

    public float ChangeEssence(Essence newKind)
    {
        if (recentChange)
        {
            recentChange.UnapplyEssenceChange(components);
        }

        if (newKind)
        {
            EssenceChange change = System.Array.Find(essenceChanges, (c) => c.kind == newKind);

            if (change)
            {
                change.ApplyEssenceChange(components, hideNear);
            }

            // Stored even when no change matches, so recentChange becomes null and the next call
            // has nothing to unapply.
            recentChange = change;
        }
        else
        {
            recentChange = null;
        }

        if (!recentChange || !recentChange.autoReset)
            return -1;

        // A negative customResetDuration, such as the default -1, falls back to the global
        // essenceTimeLimit.
        return recentChange.customResetDuration >= 0 ? recentChange.customResetDuration : PlayerInfo.settings.essenceTimeLimit;
    }

    public bool CheckAutoReset(Essence newKind)
    {
        EssenceChange change = System.Array.Find(essenceChanges, (c) => c.kind == newKind);
        if (!change)
            return false;
        return change && change.autoReset;
    }
}
