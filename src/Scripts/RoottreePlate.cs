/*
 * Tracks how many of its sockets hold activeEssence: isFull when all do, isMatching when the count
 * equals solutionCount.
 */
using UnityEngine;

public sealed class RoottreePlate : MonoBehaviour
{
    public bool isMatching { get; private set; }
    public bool isFull { get; private set; }

    [SerializeField] private EssenceObject[] sockets;

    [SerializeField] private Essence activeEssence;
    [SerializeField] private Essence inactiveEssence;
    [SerializeField] private int solutionCount;

    private Roottree rootTree;

    private bool checkingBlocked = false;

    private void Start()
    {
        if (!rootTree) rootTree = GetComponentInParent<Roottree>();

        // On each socket, RefreshState is subscribed before rootTree.CheckSolution.
        foreach (EssenceObject socket in sockets)
        {
            socket.applyEvent += RefreshState;
            socket.applyEvent += rootTree.CheckSolution;
        }
    }

    private void RefreshState()
    {
        isMatching = CheckMatch();
    }

    private bool CheckMatch()
    {
        // While ResetSockets is changing sockets, returns false and leaves isFull unchanged.
        if (checkingBlocked) return false;

        int temp = 0;
        foreach (EssenceObject s in sockets)
            if (s.currentEssence == activeEssence)
                temp += 1;

        isFull = temp == sockets.Length;

        // With 4 sockets and solutionCount 2, two active sockets give a match. Four active sockets
        // give full but not a match.
        if (temp != solutionCount) return false;

        return true;
    }

    public void ResetSockets()
    {
        // Blocks CheckMatch while the sockets change, then recomputes the state once at the end.
        checkingBlocked = true;
        foreach (EssenceObject socket in sockets)
            socket.TryChangeEssence(inactiveEssence);
        checkingBlocked = false;
        RefreshState();
    }
}
