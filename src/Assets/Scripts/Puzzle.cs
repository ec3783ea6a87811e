/*
 * Base for puzzles, holding a finished flag that SetFinalState sets from outside.
 */
using UnityEngine;

public abstract class Puzzle : MonoBehaviour
{
    protected bool finishedPuzzle;
    public void SetFinalState()
    {
        finishedPuzzle = true;
    }
}
