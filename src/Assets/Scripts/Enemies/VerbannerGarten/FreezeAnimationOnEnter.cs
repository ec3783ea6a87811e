/*
 * Freezes the animator when the state is entered and jitters its transform around the starting
 * local position while a countdown runs. When the countdown ends, the animator resumes at speed 1
 * and the position snaps back. On exit, the countdown and position are restored for the next
 * entry.
 */
using UnityEngine;

public sealed class FreezeAnimationOnEnter : StateMachineBehaviour
{
    // Hand animation stop time
    [SerializeField]
    private float timeUntilUnfreeze;

    // How much a hand is shaking, when arm is frozen
    [SerializeField]
    private float shiverAmount;

    private float savedTime;
    private Vector3 originalPos;

    public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        originalPos = animator.transform.localPosition;
        // timeUntilUnfreeze is decremented in place. Its configured value is kept here so
        // OnStateExit can restore it.
        savedTime = timeUntilUnfreeze;

        animator.speed = 0f;
    }

    public sealed override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        timeUntilUnfreeze -= Time.deltaTime;
        if (timeUntilUnfreeze <= 0f)
        {
            animator.speed = 1f;
        }

        if (animator.speed == 1f)
        {
            animator.transform.localPosition = originalPos;
        }

        if (animator.speed <= 0f)
        {
            // The offset scales with frame time. For example, shiverAmount 5 at a 0.02 s frame
            // moves the hand at most 0.1 units from its origin.
            Vector3 shivering = Random.insideUnitSphere * (Time.deltaTime * shiverAmount);

            animator.transform.localPosition = originalPos + shivering;
        }
    }

    public sealed override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        timeUntilUnfreeze = savedTime;
        animator.transform.localPosition = originalPos;
    }
}
