/*
 * Runs a tree riddle. Every time the cloud's EssenceObject applies an essence, CheckSolution
 * compares it with the water essence and, on a match, starts the timeline. SetRiddleSolved shows
 * the static tree, hides the other riddle objects and then raises onFinish.
 */
using UnityEngine;
using UltEvents;

public sealed class GrowingTreeRiddle : MonoBehaviour
{
    [SerializeField] private GameObject sapling = null;
    [SerializeField] private GameObject cloud = null;
    [SerializeField] private GameObject treeAnimated = null;
    [SerializeField] private GameObject treeStatic = null;
    [SerializeField] private GameObject glocke = null;
    [SerializeField] private Essence waterEssence = null;
    [SerializeField] private TimelinePlayer timelineTrigger = null;
    [SerializeField] private UltEvent onFinish = null;

    void Awake()
    {
        cloud.GetComponent<EssenceObject>().applyEvent += CheckSolution;
    }

    public void CheckSolution()
    {
        if (cloud.GetComponent<EssenceObject>().currentEssence == waterEssence)
        {
            GrowTree();
        }
    }

    public void GrowTree()
    {
        timelineTrigger.StartTimeline();
    }

    public void SetRiddleSolved()
    {
        // The static tree is shown and the other objects hidden before onFinish is raised, so
        // listeners see the finished state.
        treeStatic.SetActive(true);
        sapling.SetActive(false);
        cloud.SetActive(false);
        treeAnimated.SetActive(false);
        glocke.SetActive(false);
        onFinish.Invoke();
    }
}
