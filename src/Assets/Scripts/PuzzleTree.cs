/*
 * Counts how many linked essence actions are running, firing onCountReached when the count reaches
 * the target and onCountLeft when it drops below. Each frame it also eases this Animator's speed
 * toward a goal that rises from a random idle speed to 1 as more actions run, while nudging its
 * loop phase toward targetAnimator's.
 */
using UnityEngine;
using UltEvents;

[RequireComponent(typeof(Animator))]
public sealed class PuzzleTree : MonoBehaviour
{
    [SerializeField]
    private UltEvent onCountReached;

    [SerializeField]
    private UltEvent onCountLeft;

    [SerializeField]
    private Animator targetAnimator;

    [SerializeField]
    private EssenceAction[] actions;

    [SerializeField]
    private uint count = 5;

    [SerializeField]
    private float inactiveSpeedMin = 0;

    [SerializeField]
    private float inactiveSpeedMax = 1;

    [SerializeField]
    private float synchronizeStrength = 1;

    private uint active = 0;

    Animator animator;

    private void Activate()
    {
        if (++active == count)
            onCountReached.Invoke();
    }

    private void Deactivate()
    {
        // The post-decrement compares before lowering, so with count 5 the event fires only on
        // going from 5 to 4.
        if (count == active--)
            onCountLeft.Invoke();
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
        foreach (var action in actions)
        {
            action.startEvent += Activate;
            action.stopEvent += Deactivate;
        }
    }

    public void Apply()
    {
        foreach (var action in actions)
            action.Apply(0, false);
    }

    private void Update()
    {
        // A count of 0 counts as fully active and avoids dividing by zero.
        float activeRatio = count == 0 ? 1 : (float)active / count;
        // The idle speed is drawn afresh every frame, so the goal jitters within the range while
        // few actions run.
        float goalSpeed = Mathf.Lerp(Random.Range(inactiveSpeedMin, inactiveSpeedMax), 1, activeRatio);

        float time = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        float targetTime = targetAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        if (time != targetTime)
        {
            if (time < targetTime) ++time;
            // The result is how far this animator is ahead within one loop: time 0.2 and target
            // 0.9 give 0.3, and at full activity the multiplier is Lerp(1, factor, 0.4). Values of
            // 0.5 or more count as behind and divide the speed instead.
            time -= targetTime;

            float factor = 1 - Utilities.HalfTimeFactor(synchronizeStrength, Time.deltaTime);
            if (time < 0.5f) goalSpeed *= Mathf.Lerp(1, factor, (1 - 2 * time) * activeRatio);
            else goalSpeed /= Mathf.Lerp(1, factor, 2 * (1 - time) * activeRatio);
        }

        // Speed moves by deltaTime per frame, one unit per second, rather than jumping to the
        // goal.
        if (animator.speed == goalSpeed) return;
        if (animator.speed > goalSpeed)
            animator.speed -= Time.deltaTime;
        else
            animator.speed += Time.deltaTime;
    }
}
