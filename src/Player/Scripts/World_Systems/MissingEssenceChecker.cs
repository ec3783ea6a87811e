/*
 * Listens to each listed object's applyEvent and raises onMissing when a required essence is held
 * by none of the objects. ResetToDefault unsubscribes before resetting the objects so the resets
 * trigger no checks, then subscribes again.
 */
using UnityEngine;
using UltEvents;

public sealed class MissingEssenceChecker : MonoBehaviour
{
    public EssenceObject[] essenceObjects;
    public Essence[] essences;
    public UltEvent onMissing;

    void OnEnable()
    {
        foreach(var essenceObject in essenceObjects)
            essenceObject.applyEvent += CheckMissing;
    }
    void OnDisable()
    {
        foreach(var essenceObject in essenceObjects)
            essenceObject.applyEvent -= CheckMissing;
    }
    void CheckMissing()
    {
        foreach(var essence in essences)
            if(!System.Array.Exists(essenceObjects, obj => obj.currentEssence == essence))
            {
                onMissing.Invoke();
                // One missing essence is enough, so onMissing fires at most once per check.
                break;
            }
    }
    public void ResetToDefault()
    {
        OnDisable();
        foreach(var essenceObject in essenceObjects)
            essenceObject.ResetToDefault();
        OnEnable();
    }
}
