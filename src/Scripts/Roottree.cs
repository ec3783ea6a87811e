/*
 * Judges a puzzle of plates whose sockets hold essences, and is checked whenever a plate's socket
 * changes.
 */
using UltEvents;
using UnityEngine;

public sealed class Roottree : MonoBehaviour
{
    [SerializeField] private RoottreePlate[] plates;

    [SerializeField] private Animator treeAnim;
    [SerializeField] private string treeResetAnimation;

    [SerializeField] private UltEvent solutionEvent;
    [SerializeField] private UltEvent resetEvent;

    private bool solved { get; set; }

    /// <summary>
    /// When every plate is full, it resets all sockets, plays treeResetAnimation and invokes
    /// resetEvent. Otherwise, if the puzzle is not yet solved and every plate matches, it invokes
    /// solutionEvent once. With no plates, the count 0 equals the length and the reset branch runs.
    /// </summary>
    public void CheckSolution()
    {
        int temp = 0;
        foreach (var p in plates)
            if (p.isFull) ++temp;

        if (temp == plates.Length)
        {
            foreach (var p in plates)
                p.ResetSockets();

            treeAnim.Play(treeResetAnimation);
            resetEvent.Invoke();
        }
        else
        {
            if (solved) return;
            foreach (var p in plates)
                if (!p.isMatching) return;
            solutionEvent.Invoke();
            solved = true;
        }
    }
}
