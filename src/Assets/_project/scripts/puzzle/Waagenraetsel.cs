/*
 * Runs a balance puzzle whose scale sits left, right or mid. It is rechecked whenever either
 * bale's essence changes or the roll path lever moves. The bales are compared by the index of
 * their essence in baleEssencesInOrder. Every transition plays a sound and an animator state named
 * by the transition strings. Settling to mid from a side, with the lever at the matching end,
 * grants the reward once, unless SetRiddleSolved has already marked it solved.
 */
using UltEvents;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class Waagenraetsel : MonoBehaviour
{
    public enum State
    {
        left,
        right,
        mid
    }

    [SerializeField] private RollPath rollPath = null;
    [SerializeField] private int posLeft = 4;
    [SerializeField] private int posRight = 1;

    [SerializeField] private EssenceObject leftBale = null;
    [SerializeField] private EssenceObject rightBale = null;
    [SerializeField] private System.Collections.Generic.List<Essence> baleEssencesInOrder = null;

    [SerializeField] private TimelinePlayer timelineTrigger = null;

    [SerializeField] private AudioSource audioSource = null;

    [SerializeField] private string leftToRight = "left_to_right";
    [SerializeField] private string leftToMid = "left_to_mid";
    [SerializeField] private string rightToLeft = "right_to_left";
    [SerializeField] private string rightToMid = "right_to_mid";
    [SerializeField] private string midToLeft = "mid_to_left";
    [SerializeField] private string midToRight = "mid_to_right";

    [SerializeField] private UltEvent onFinish = null;

    private Animator anim;
    private bool solved;

    [SerializeField] private State state = State.mid;

    // Start is called before the first frame update
    private void Start()
    {
        if (!rollPath)
        {
            rollPath = GetComponentInChildren<RollPath>();
        }

        // All three sources funnel into CheckForChange, which decides from the current state
        // whether to animate.
        leftBale.applyEvent += CheckForChange;
        rightBale.applyEvent += CheckForChange;
        rollPath.rollEvent += CheckForChange;
        anim = GetComponent<Animator>();
    }

    public void CheckForChange()
    {
        int leverPosition = rollPath.position;
        // IndexOf gives -1 for an essence not in the list, so such a bale ranks below every listed
        // one.
        int leftValue = baleEssencesInOrder.IndexOf(leftBale.currentEssence);
        int rightValue = baleEssencesInOrder.IndexOf(rightBale.currentEssence);

        switch (state)
        {
            case State.left:
                // Leaving left needs the right bale to rank strictly higher; equal values keep the
                // current tilt.
                if (leftValue < rightValue)
                {
                    changeStateAndAnimate();
                }

                break;
            case State.right:
                if (rightValue < leftValue)
                {
                    changeStateAndAnimate();
                }

                break;
            case State.mid:
                if (leftValue == rightValue)
                {
                    break;
                }
                // From mid, nothing moves while the lever rests on either end position.
                if (((leverPosition == posLeft || leverPosition == posRight)))
                {
                    break;
                }
                changeStateAndAnimate();
                break;
        }
        return;
    }

    private void changeStateAndAnimate()
    {
        int leverPosition = rollPath.position;
        int leftValue = baleEssencesInOrder.IndexOf(leftBale.currentEssence);
        int rightValue = baleEssencesInOrder.IndexOf(rightBale.currentEssence);

        // The sound plays for every transition, before the target state is chosen.
        if (audioSource)
        {
            audioSource.Play();
        }

        switch (state)
        {
            case State.left:
                // With the lever at posRight, the scale settles to mid instead of tipping over,
                // and the reward is triggered.
                if (leverPosition == posRight)
                {
                    //some kind of animation
                    anim.Play(leftToMid);
                    state = State.mid;
                    TriggerReward();
                    break;
                }
                else
                {
                    anim.Play(leftToRight);
                    state = State.right;
                    break;
                }
            case State.right:
                if (leverPosition == posLeft)
                {
                    //some kind of animation
                    anim.Play(rightToMid);
                    state = State.mid;
                    TriggerReward();
                    break;
                }
                else
                {
                    anim.Play(rightToLeft);
                    state = State.left;
                    break;
                }
            case State.mid:
                // Equal values cannot reach this point, because CheckForChange stops early on a
                // tie while in mid.
                if (leftValue > rightValue)
                {
                    anim.Play(midToLeft);
                    state = State.left;
                    break;
                }
                else
                {
                    anim.Play(midToRight);
                    state = State.right;
                    break;
                }
        }
        return;
    }

    /// <summary>
    /// solved makes onFinish and the timeline run at most once; SetRiddleSolved sets it without
    /// firing either.
    /// </summary>
    private void TriggerReward()
    {
        if (solved)
        {
            return;
        }

        solved = true;

        onFinish.Invoke();

        timelineTrigger.StartTimeline();
    }

    public void SetRiddleSolved()
    {
        solved = true;
    }
}
