/*
 * Completes once, when every river checker reports fulfilled. The checkers call CheckRivers when a
 * river freezes, and SetFinalState forces each checker into its finished look.
 */
using UnityEngine;

public sealed class RiverPuzzle : MonoBehaviour
{
    [SerializeField]
    private RiverPuzzleChecker[] rivers;

    [SerializeField]
    private UltEvents.UltEvent completeEvent;

    private bool finishedPuzzle;
    public void Complete()
    {
        if (finishedPuzzle) return;
        finishedPuzzle = true;
        completeEvent.Invoke();
    }
    public void SetFinalState()
    {
        foreach (var c in rivers)
            c.SetFinalState();
    }

    public void CheckRivers()
    {
        foreach (var r in rivers)
        {
            if (!r.fulfilled) return;
        }
        Complete();
    }
}
