/*
 * One station of the rope puzzle, judging its rope object's essence against an ordered essences
 * list. One second after CheckRopeObject, CheckingRope compares the current essence's index with
 * the default essence's index. Below the default marks the rope too low. Exactly one above is the
 * right weight and asks the Ropepuzzle whether all earlier stations are solved; more than one
 * above marks the station failed. Solved or failed stations ignore checks until ResetStation
 * clears them, and reset, rally and solve calls fan out through the shared Ropepuzzle.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class RopeStation : MonoBehaviour
{
    [HideInInspector]
    public bool solved;
    [HideInInspector]
    public bool failed;
    [SerializeField]
    public EssenceObject ropeObject;
    [SerializeField]
    public Animator ropeAnimator;
    [SerializeField]
    private UltEvent onStartRally;
    [SerializeField]
    private UltEvent onWrongOrder;
    [SerializeField]
    private UltEvent onTooHeavy;
    [SerializeField]
    private UltEvent onSolve;
    [SerializeField]
    private UltEvent onReset;
    [SerializeField]
    private UltEvent onSolved;
    [SerializeField]
    private Essence[] essences;
    [SerializeField]
    private int index;
    [SerializeField]
    private Ropepuzzle puzzle;

    public void ResetStations()
    {
        puzzle.ResetStations();
    }

    /// <summary>
    /// Clears all three animator flags and restores the rope's default essence before firing
    /// onReset.
    /// </summary>
    public void ResetStation()
    {
        ropeAnimator.SetBool("tooLow", false);
        ropeAnimator.SetBool("solved", false);
        ropeAnimator.SetBool("tooMuch", false);
        ropeObject.GetComponent<EssenceObject>().ResetToDefault();
        ropeAnimator.GetComponent<AnimationEvent>().InvokeIndex(3);

        solved = false;
        failed = false;
        onReset.Invoke();
    }

    public void StartRallyAll()
    {
        puzzle.StartRally();
    }

    public void StartRally()
    {
        onStartRally.Invoke();
    }

    public void SetSolved()
    {
        solved = true;
        ropeAnimator.SetBool("tooLow", false);
        ropeAnimator.SetBool("solved", true);
        ropeAnimator.SetBool("tooMuch", false);
        onSolved.Invoke();
    }

    public void CheckRopeObject()
    {
        if (failed)
            return;
        if (solved)
            return;
        StartCoroutine(CheckingRope());
    }

    private IEnumerator CheckingRope()
    {
        yield return new WaitForSeconds(1.0f);
        int defaultIndex = GetDefaultEssence();
        // Offset from the default: with the default at index 1, current index 2 gives 1, the
        // correct case; an essence missing from the list yields -1 minus the default, which reads
        // as too low.
        int currentIndex = GetCurrentEssence() - defaultIndex;
        if (currentIndex < 0)
        {
            ropeAnimator.SetBool("tooLow", true);
        }
        else if (currentIndex == 1)
        {
            // When coming from tooLow, that flag is cleared first and a pause follows before the
            // next flag is set.
            if (ropeAnimator.GetBool("tooLow"))
            {
                ropeAnimator.SetBool("tooLow", false);
                yield return new WaitForSeconds(0.82f);
            }
            ropeAnimator.SetBool("solved", true);
            yield return new WaitForSeconds(1.0f);
            // If another station completed the puzzle during the wait, this check ends with the
            // solved animation left on.
            if (puzzle.solved)
            {
                yield break;
            }
            yield return new WaitForSeconds(1.0f);

            if (puzzle.CheckStations(index))
            {
                solved = true;
                onSolve.Invoke();
                puzzle.DisplayIcon(index);
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
                // Zurücksetzen
                ropeObject.GetComponent<EssenceObject>().ResetToDefault();
                yield return new WaitForSeconds(0.25f);
                ropeAnimator.SetBool("solved", false);
                onWrongOrder.Invoke();
            }
        }
        else if (currentIndex > 1)
        {
            if (ropeAnimator.GetBool("tooLow"))
            {
                ropeAnimator.SetBool("tooLow", false);
                yield return new WaitForSeconds(0.82f);
            }

            ropeAnimator.SetBool("tooMuch", true);
            // failed blocks CheckRopeObject until ResetStation runs.
            failed = true;
            onTooHeavy.Invoke();
        }
    }

    private int GetDefaultEssence()
    {
        // Both lookups return the first matching index, or -1 when nothing matches.
        for (int i = 0; i < essences.Length; i++)
        {
            if (ropeObject.GetComponent<EssenceObject>().IsDefault(essences[i]))
            {
                return i;
            }
        }
        return -1;
    }

    private int GetCurrentEssence()
    {
        for (int i = 0; i < essences.Length; i++)
        {
            if (ropeObject.GetComponent<EssenceObject>().currentEssence == essences[i])
            {
                return i;
            }
        }
        return -1;
    }
}
