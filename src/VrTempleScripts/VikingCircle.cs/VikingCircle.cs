/*
 * Collects the VikingPlattform children at Start and fires puzzleSolved once every one of them
 * reports finished. Each platform calls CheckPuzzle when it is reached. PuzzleClearedAtStart marks
 * all platforms solved without firing the event.
 */
using UnityEngine;
using UltEvents;

public sealed class VikingCircle : MonoBehaviour
{
    private VikingPlattform[] plattforms;
    [SerializeField]
    private UltEvent puzzleSolved;

    private void Start()
    {
        plattforms = gameObject.GetComponentsInChildren<VikingPlattform>();
    }

    public void CheckPuzzle()
    {
        foreach (VikingPlattform plattform in plattforms)
        {
            if (plattform.finished == false)
            {
                return;
            }
        }
        puzzleSolved.Invoke();
    }

    public void PuzzleClearedAtStart()
    {
        foreach (VikingPlattform plattform in plattforms)
        {
            plattform.SolvedAtStart();
        }
    }
}
