/*
 * Tracks one river. The checker is fulfilled while its highlight light is on, which holds while
 * the matching figure is inside the trigger. The river's animator starts paused at a set offset
 * unless activateAnimator is on. ChangeStateOfAggregation pauses it on freezing and then asks the
 * parent RiverPuzzle to check all rivers, or resumes it on thawing. SetFinalState jumps to the
 * final offset and applies the river's final material.
 */
using UnityEngine;

public sealed class RiverPuzzleChecker : MonoBehaviour
{
    [SerializeField]
    private GameObject checkFigure;

    [SerializeField]
    private Light highLight;

    [SerializeField]
    private GameObject river;

    [SerializeField]
    private string animationName;

    [SerializeField]
    private float animatorStartOffset = 0;

    [SerializeField]
    private float animatorFinalOffset;

    [SerializeField]
    private bool activateAnimator;

    [SerializeField]
    private UltEvents.UltEvent enterLight;

    [SerializeField]
    private UltEvents.UltEvent leaveLight;

    Animator animator;

    public bool fulfilled => highLight.enabled;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        animator.Play(animationName, 0, animatorStartOffset);
        if (!activateAnimator)
            animator.speed = 0;
    }

    public void ChangeStateOfAggregation(bool freeze)
    {
        if (!freeze)
        {
            animator.speed = 1;
            return;
        }

        animator.speed = 0;

        // The RiverPuzzle must sit on this object's parent; thawing never triggers a check.
        transform.parent.GetComponent<RiverPuzzle>().CheckRivers();
    }

    public void SetFinalState()
    {
        river.GetComponent<DisableEssence>().SetFinalMaterial();
        animator.Play(animationName, 0, animatorFinalOffset);
        animator.speed = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Figure")) return;
        if (other.gameObject != checkFigure) return;
        highLight.enabled = true;
        enterLight.Invoke();
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Figure")) return;
        if (other.gameObject != checkFigure) return;
        highLight.enabled = false;
        leaveLight.Invoke();
    }
}
