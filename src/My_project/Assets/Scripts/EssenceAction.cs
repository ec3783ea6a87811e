/*
 * Listens to an EssenceObject's apply event and turns its current essence into start, stop,
 * reapply and wrong events, depending on whether the essence is in the essences list.
 * essenceActive remembers the last match, so start and stop fire only on a change. ignoreFirst
 * swallows the first notification but still records its state.
 */
using System;
using UltEvents;
using UnityEngine;

public sealed class EssenceAction : MonoBehaviour
{
    [SerializeField] private EssenceObject essenceObject = null;
    [SerializeField] private Essence[] essences = null;
    [SerializeField] private bool ignoreFirst = false;
    [SerializeField] private bool onlyManual = false;

    public UltEvent startEvent = null;
    public UltEvent wrongEvent = null;
    public UltEvent stopEvent = null;
    public UltEvent reapplyEvent = null;

    private bool essenceActive;

    private void Awake()
    {
        if (!essenceObject)
            essenceObject = GetComponent<EssenceObject>();
    }

    /// <summary>
    /// Returns a reference to the event field itself, so += in Start and -= in OnDestroy act on the
    /// same event. onlyManual selects manualApplyEvent instead of applyEvent.
    /// </summary>
    private ref UltEvent applyEvent => ref (!onlyManual ? ref essenceObject.applyEvent : ref essenceObject.manualApplyEvent);

    private void Start()
    {
        if (essenceObject)
        {
            applyEvent += MatchEssence;
        }
    }

    private void OnDestroy()
    {
        if (essenceObject)
        {
            applyEvent -= MatchEssence;
        }
    }

    private void MatchEssence()
    {
        // Null when the current essence is not in the list.
        Essence newEssence = Array.Find(essences, (e) => essenceObject.currentEssence == e);

        if (ignoreFirst)
        {
            ignoreFirst = false;
            essenceActive = newEssence;
            return;
        }

        if (!newEssence)
            wrongEvent.Invoke();

        // Checked before the unchanged-state return, so applying a listed essence while one is
        // already active still raises reapplyEvent.
        if (essenceActive && newEssence)
            reapplyEvent.Invoke();

        if (essenceActive == newEssence)
            return;

        essenceActive = newEssence;

        if (newEssence)
            startEvent.Invoke();
        else
            stopEvent.Invoke();
    }

    /// <summary>
    /// index must be within essences.
    /// </summary>
    public void Apply(int index, bool blink)
    {
        essenceObject.TryChangeEssence(essences[index], blink);
    }
}
