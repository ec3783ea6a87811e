/*
 * Coordinates the rope stations in array order. A station counts as placed correctly only if every
 * station before it is already solved, and the last station passing this check marks the whole
 * puzzle solved. Reset, rally and forced-solve calls are fanned out to every station, and a
 * station's icon can be shown in the quest log.
 */
using UnityEngine;

public sealed class Ropepuzzle : MonoBehaviour
{
    [SerializeField]
    private float showDuration = 6f;
    [SerializeField]
    private RopeStation[] ropeStations;
    public Sprite[] icon;

    public bool solved { get; private set; }

    public bool CheckStations(int index)
    {
        for (int previousIndex = 0; previousIndex < index; previousIndex++)
        {
            if (ropeStations[previousIndex].solved == false)
            {
                return false;
            }
        }

        if (index == ropeStations.Length - 1)
        {
            solved = true;
        }
        return true;
    }

    public void ResetStations()
    {
        foreach (RopeStation station in ropeStations)
        {
            station.ResetStation();
        }
    }

    public void StartRally()
    {
        foreach (RopeStation station in ropeStations)
        {
            station.StartRally();
        }
    }

    public void SetSolved()
    {
        solved = true;
        foreach (RopeStation station in ropeStations)
        {
            station.SetSolved();
        }
    }

    public void DisplayIcon(int index)
    {
        // Stations without an icon entry show nothing.
        if (index >= icon.Length)
            return;
        QuestlogUpdater.Icon(icon[index], showDuration, 0, 0, true);
    }
}
