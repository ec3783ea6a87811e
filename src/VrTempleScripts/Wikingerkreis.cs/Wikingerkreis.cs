/*
 * Completes the Viking circle puzzle when each roll path sits at its expected index.
 * CheckIfComplete compares paths[i].position with correctIndices[i], then fires completeEvent,
 * makes the bales unattackable and sets the final state. SetFinal places every path at its target
 * directly.
 */
using UltEvents;
using UnityEngine;

public sealed class Wikingerkreis : Puzzle
{
    [SerializeField]
    private RollPath[] paths;
    [SerializeField]
    private EventEntity[] bales;
    [SerializeField]
    private int[] correctIndices;
    [SerializeField]
    private UltEvent completeEvent;
    private int correctCount;

    public void CheckIfComplete()
    {
        if (finishedPuzzle)
            return;

        for (int i = 0; i < paths.Length; i++)
        {
            if (paths[i].position != correctIndices[i])
                return;
        }
        completeEvent.Invoke();
        DisableBaleInteraction();
        SetFinalState();
    }

    public void SetFinal()
    {
        for (int i = 0; i < paths.Length; i++)
        {
            paths[i].SetPosition(correctIndices[i]);
            // Subtracting down times -0.15 lowers the path by 0.15 units.
            paths[i].transform.position -= Vector3.down * -0.15f;    // Muss wegen der Balken, sonst überlap
            paths[i].SetHitDetection(false);
            DisableBaleInteraction();
        }
    }

    private void DisableBaleInteraction()
    {
        foreach (EventEntity bale in bales)
        {
            bale.attackable = false;
        }
    }

}
