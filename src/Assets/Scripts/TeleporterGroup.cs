/*
 * Keeps the pipes of one essence in a list and rewires their goals into a ring after every add or
 * remove. Each pipe leads to the next and the last leads back to the first, so three pipes A, B, C
 * give A to B, B to C and C to A. A lone pipe leads to itself.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class TeleporterGroup : MonoBehaviour
{
    public Essence essence = null;

    List<PipeTeleporter> teleporters = new List<PipeTeleporter>();

    public void AddTeleporter(PipeTeleporter teleporter)
    {
        teleporters.Add(teleporter);
        RefreshTeleporterGoals();
    }

    public void RemoveTeleporter(PipeTeleporter teleporter)
    {
        teleporters.Remove(teleporter);
        RefreshTeleporterGoals();
    }

    void RefreshTeleporterGoals()
    {
        // An empty group rewires nothing, and a removed pipe keeps the goal it last had.
        if(teleporters.Count == 0)
        {
            return;
        }

        if(teleporters.Count == 1)
        {
            teleporters[0].goal = teleporters[0];
            return;
        }

        for(int i = 1; i < teleporters.Count; ++i)
        {
            teleporters[i - 1].goal = teleporters[i];
        }

        teleporters[teleporters.Count - 1].goal = teleporters[0];
    }
}
