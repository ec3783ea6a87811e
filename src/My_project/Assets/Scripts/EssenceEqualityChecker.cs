/*
 * Invokes onEqual when every listed EssenceObject holds the same current essence and onDifferent
 * otherwise.
 */
using UnityEngine;
using UltEvents;

public sealed class EssenceEqualityChecker : MonoBehaviour
{
    [SerializeField] private UltEvent onEqual = null;
    [SerializeField] private UltEvent onDifferent = null;

    [SerializeField] private EssenceObject[] essenceObjects = null;

    private bool Check()
    {
        // An empty list counts as equal; every other entry is compared with the first.
        if (essenceObjects.Length == 0) return true;
        var essence = essenceObjects[0].currentEssence;
        for (uint i = 1; i < essenceObjects.Length; ++i)
        {
            if (essenceObjects[i].currentEssence != essence)
                return false;
        }
        return true;
    }

    public void CheckEssences()
    {
        (Check() ? onEqual : onDifferent).Invoke();
    }
}
