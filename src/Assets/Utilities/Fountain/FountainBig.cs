/*
 * Sets the big fountain's animator integer from its own essence and the two small fountains'
 * states; the first time the value reaches 2, it starts a timeline and fires onFinish.
 */
using UnityEngine;
using UltEvents;
public sealed class FountainBig : MonoBehaviour
{
    [SerializeField]
    private Fountain fountainL;
    [SerializeField]
    private Fountain fountainR;
    private EssenceObject essenceObject;
    [SerializeField]
    private UltEvent onFinish;

    [SerializeField]
    private Essence holzEssence;
    [SerializeField]
    private Essence stoneEssence;
    [SerializeField]
    private Animator animator;

    [SerializeField] private TimelinePlayer timelineTrigger;

    private bool solved = false;

    private void Awake() {
        essenceObject = GetComponent<EssenceObject>();
        essenceObject.applyEvent += UpdateState;
    }

    public void UpdateState() {
        // The rules are checked in order: stone with either small fountain Up gives 0, stone with
        // both Down gives 1, holz with exactly one Down gives 1, and both Down with any other
        // essence gives 2; any other case leaves the animator unchanged.
        if (essenceObject.currentEssence == stoneEssence &&
            (fountainR.state == Fountain.State.Up || fountainL.state == Fountain.State.Up)) 
        {
            animator.SetInteger("fountains", 0);
        }
        else if (essenceObject.currentEssence == stoneEssence && 
                 fountainR.state == Fountain.State.Down && fountainL.state == Fountain.State.Down) 
        {
            animator.SetInteger("fountains", 1);
        }
        else if (essenceObject.currentEssence == holzEssence && 
                 fountainR.state == Fountain.State.Down ^ fountainL.state == Fountain.State.Down) 
        {
            animator.SetInteger("fountains", 1);
        }
        else if (fountainR.state == Fountain.State.Down && fountainL.state == Fountain.State.Down) {
            animator.SetInteger("fountains", 2);
            if (!solved) {
                timelineTrigger.StartTimeline();
                onFinish.Invoke();
                solved = true;
            }
        }
    }

    public void SetSolved() {
        // solved is set first, so the update below reaches 2 without starting the timeline or
        // firing onFinish.
        solved = true;
        essenceObject.TryChangeEssence(holzEssence);
        fountainL.SetSolved();
        fountainR.SetSolved();
        UpdateState();
    }
}
