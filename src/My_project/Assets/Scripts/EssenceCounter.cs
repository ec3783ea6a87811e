/*
 * Counts how many watched EssenceObjects hold the solution essence each time one of them applies.
 * It shows progress with a quest log icon when the count rises and invokes onCountReached once all
 * of them match. After that, countReached stops further checks. Apply sets countReached first, so
 * forcing the solution does not raise the event.
 */
using UltEvents;
using UnityEngine;

public sealed class EssenceCounter : MonoBehaviour
{
    [SerializeField] private Essence solution = null;
    [SerializeField] private EssenceObject[] essences = null;
    [SerializeField] private UltEvent onCountReached = null;
    [SerializeField] private Sprite sprite = null;
    [SerializeField] private bool animateSprite = false;

    private bool countReached;
    private uint lastCount = 0;
    private bool essenceActive;

    private void OnEnable()
    {
        foreach (EssenceObject essenceObject in essences)
        {
            essenceObject.applyEvent += CheckEssence;
        }
    }

    private void CheckEssence()
    {
        if (countReached)
            return;

        uint count = 0;
        foreach (EssenceObject essenceObject in essences)
        {
            if (essenceObject.currentEssence == solution)
                count++;
        }

        // The icon appears only when the count rises; for example, going from 1 to 2 of 3 matching
        // shows count 2 of total 3.
        if (sprite && count > lastCount)
        {
            QuestlogUpdater.Icon(sprite, 3f, count, (uint)essences.Length, animateSprite);
        }
        lastCount = count;

        // Every watched object must hold the solution before the event fires.
        if (count < essences.Length)
            return;

        countReached = true;
        onCountReached.Invoke();
    }

    private void OnDisable()
    {
        foreach (EssenceObject essenceObject in essences)
        {
            essenceObject.applyEvent -= CheckEssence;
        }
    }

    public void Apply(bool blink)
    {
        countReached = true; // make sure to not trigger it if we trigger it manually
        foreach (var o in essences)
        {
            if (o) o.TryChangeEssence(solution, blink);
        }
    }
}
