/*
 * Watches several essence objects and, after any of them applies an essence, fires onRiddleSolved
 * if none holds the empty essence and no two hold the same one.
 */
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class Runenbaum : MonoBehaviour
{
    [SerializeField]
    private EssenceObject[] applyObjects;
    [SerializeField]
    private Essence emptyEssence;
    [SerializeField]
    private UltEvent onRiddleSolved;

    private void Start()
    {
        foreach (EssenceObject obj in applyObjects)
        {
            obj.applyEvent += CheckSolution;
        }
    }

    private void CheckSolution()
    {
        // The set catches duplicates; an empty or repeated essence returns before the event fires.
        HashSet<Essence> thisHashSet = new HashSet<Essence>();
        foreach (EssenceObject obj in applyObjects)
        {
            if (obj.currentEssence == emptyEssence)
                return;
            if (thisHashSet.Contains(obj.currentEssence))
                return;
            thisHashSet.Add(obj.currentEssence);
        }
        onRiddleSolved.Invoke();
    }

}
