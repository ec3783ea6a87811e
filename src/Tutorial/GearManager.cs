/*
 * Sets the rotation speed of gear groups from which GearSets are solved, and raises onFinish when
 * all sets are solved from the first one on. Each frame, Update computes a jitter value that
 * wanders around zero, then walks the sets in order. Sets that are still Full turn at activeSpeed,
 * sets behind an unsolved Partial hole jitter, and sets from an unsolved Full hole on stop. Other
 * components change progress through SetSolved, which recounts the leading solved sets.
 */
using System;
using UltEvents;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Animator))]
public sealed class GearManager : MonoBehaviour
{
    [SerializeField] private AxisRotator[] startGears;
    [SerializeField] private float lockSpeed = 0.13f;
    [SerializeField] private float activeSpeed = 1f;
    [SerializeField, Range(0, 1)] private float bounceBack = 1;
    public GearSet[] gearSets;

    /// <summary>
    /// offset accumulates the jitter; the second random term has the opposite sign to offset,
    /// pulling it back toward zero in proportion to bounceBack.
    /// </summary>
    private float offset;

    [Serializable]
    public struct GearSet
    {
        public AxisRotator[] gears;
        public PartialState hole;

        public bool solved { get; private set; }

        /// <summary>
        /// Returns true only on an actual change, so the manager can skip recounting when nothing
        /// changed.
        /// </summary>
        public bool SetSolved(bool solve)
        {
            if (solve == solved) return false;
            solved = solve;
            return true;
        }
    }

    [Serializable]
    public enum PartialState
    {
        None,
        Full,
        Partial
    }

    [SerializeField] private UltEvent onFinish;

    public bool rotationReversed { get; set; }

    public uint solvedCount { get; private set; }

    private void RefreshSolved()
    {
        // solvedCount is the number of solved sets from the start up to the first unsolved one,
        // not the total; e.g. solved flags true, false, true give 1.
        for (solvedCount = 0; solvedCount < gearSets.Length && gearSets[solvedCount].solved; solvedCount++) ;
        if (solvedCount == gearSets.Length)
        {
            onFinish.Invoke();
        }
    }

    public void SetSolved(int index, bool solve) => SetSolved((uint)index, solve);

    public void SetSolved(uint index, bool solve)
    {
        if (gearSets[index].SetSolved(solve))
        {
            RefreshSolved();
        }
    }

    public void SolveAll()
    {
        for (int i = 0; i < gearSets.Length; i++)
        {
            gearSets[i].SetSolved(true);
        }
        // SolveAll sets the count directly and does not call RefreshSolved, so onFinish is not
        // raised here.
        solvedCount = (uint)gearSets.Length;
    }

    private void Update()
    {
        var dirSign = rotationReversed ? -1f : 1f;
        
        var randomness = UnityEngine.Random.Range(-lockSpeed, lockSpeed) + UnityEngine.Random.Range(0, -offset * bounceBack);
        offset += randomness;

        var activeDirectionSpeed = dirSign * activeSpeed;
        var earlySpeedPreview = activeDirectionSpeed;
        // Start gears turn at full speed unless the first unsolved set has hole None, in which
        // case they only jitter; with every set solved they turn at full speed.
        for (int i = 0; i < gearSets.Length; i++)
        {
            ref var set = ref gearSets[i];
            if (!set.solved)
            {
                if (set.hole != PartialState.None)
                {
                    break;
                }
                earlySpeedPreview = randomness;
                break;
            } 
        }
        foreach (var rotator in startGears)
        {
            rotator.speed = earlySpeedPreview;
        }

        // solveState only degrades as sets are walked: Full to Partial at an unsolved Partial set,
        // and to None at an unsolved Full set, after which every later set stays stopped.
        var solveState = PartialState.Full;
        for (int i = 0; i < gearSets.Length; i++)
        {
            ref var set = ref gearSets[i];

            if (!set.solved)
            {
                switch (set.hole)
                {
                    case PartialState.Full:
                        solveState = PartialState.None;
                        break;
                    case PartialState.Partial:
                        if (solveState == PartialState.Full)
                        {
                            solveState = PartialState.Partial;
                        }
                        break;
                }
            }

            float speed;
            switch (solveState)
            {
                case PartialState.Full:
                    speed = activeDirectionSpeed;
                    // While still Full, a set jitters instead of turning if the next unsolved set
                    // from here on has hole None; e.g. sets solved then unsolved with None make
                    // both jitter.
                    for (int j = i; j < gearSets.Length; j++)
                    {
                        ref var set2 = ref gearSets[j];
                        if (!set2.solved)
                        {
                            if (set2.hole != PartialState.None)
                            {
                                break;
                            }
                            speed = randomness;
                            break;
                        } 
                    }
                    break;
                case PartialState.Partial:
                    // Behind an unsolved Partial hole the set only jitters.
                    speed = randomness;
                    break;
                default:
                    // None stops the set.
                    speed = 0;
                    break;
            }

            foreach (var rotator in set.gears)
            {
                rotator.speed = speed;
            }
        }
    }
}
