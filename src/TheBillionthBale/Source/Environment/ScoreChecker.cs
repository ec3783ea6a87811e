/*
 * Finds the highest scoreboard number, announces that entry's name through the dialog and fires
 * its start event. Finish later fires the finish event of that same winner.
 */
using System;
using UltEvents;
using UnityEngine;

public sealed class ScoreChecker : MonoBehaviour
{
    [Serializable]
    private struct ScoreInfo
    {
        public EssenceScoreboard score;
        public string name;
        public UltEvent onStart;
        public UltEvent onFinish;
    }

    [SerializeField] private MultiDialog dialog;
    [SerializeField] private ScoreInfo[] scores;

    private uint winner;

    public void CheckScore()
    {
        winner = 0;
        uint currentBest = scores[0].score.number;
        // Strict greater-than keeps ties on the lower index: numbers 3, 7, 7 give winner 1. scores
        // needs at least one entry.
        for (uint i = 1; i < scores.Length; i++)
        {
            uint currentValue = scores[i].score.number;
            if (currentValue > currentBest)
            {
                currentBest = currentValue;
                winner = i;
            }
        }

        ref var sc = ref scores[winner];
        sc.onStart.Invoke();
        dialog.StartDialog(new object[] { sc.name }, 0);
    }

    public void Finish()
    {
        scores[winner].onFinish.Invoke();
    }
}
