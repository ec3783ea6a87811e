/*
 * Rotates a holder through four positions (Top, Front, Bottom, Back) by playing the matching
 * transition clip on holderAnim. ChangeStateForward steps Top, Front, Bottom, Back and round to
 * Top, and ChangeStateBackward steps the reverse way. Each step sets the new state immediately but
 * locks further changes until the clip length minus cancelTime has passed. It then unlocks and
 * fires onChanged, and CheckState reads the settled state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public sealed class SlotController : MonoBehaviour {
    [SerializeField] AnimationClip topToBack;
    [SerializeField] AnimationClip topToFront;
    [SerializeField] AnimationClip frontToTop;
    [SerializeField] AnimationClip frontToBottom;
    [SerializeField] AnimationClip bottomToFront;
    [SerializeField] AnimationClip bottomToBack;
    [SerializeField] AnimationClip backToBottom;
    [SerializeField] AnimationClip backToTop;

    [SerializeField] Animator holderAnim;
    [SerializeField] float cancelTime;

    [SerializeField] UltEvent onChanged;

    /// <summary>
    /// Starts at Top, the enum's default value.
    /// </summary>
    State state;
    /// <summary>
    /// False while a transition plays. Both change methods and CheckState respect it.
    /// </summary>
    bool canChange = true;

    [System.Serializable]
    public enum State {Top, Front, Bottom, Back}

    public void ChangeStateForward() {
        if (!canChange) return;

        canChange = false;
        
        AnimationClip clip = new AnimationClip();

        switch (state) {
            case State.Top:
                state = State.Front;
                holderAnim.Play(topToFront.name);
                clip = topToFront;
                break;
            case State.Front:
                state = State.Bottom;
                holderAnim.Play(frontToBottom.name);
                clip = frontToBottom;
                break;
            case State.Bottom:
                state = State.Back;
                holderAnim.Play(bottomToBack.name);
                clip = bottomToBack;
                break;
            // Back, or any value not listed above, advances to Top.
            default:
                state = State.Top;
                holderAnim.Play(backToTop.name);
                clip = backToTop;
                break;
        }

        // With cancelTime 0.2 on a 1 s clip, changes unlock after 0.8 s, so the next input can
        // start before the clip ends.
        StartCoroutine(EnableChange(clip.length - cancelTime));
    }

    public void ChangeStateBackward() {
        if (!canChange) return;

        canChange = false;
        
        AnimationClip clip = new AnimationClip();

        switch (state) {
            case State.Top:
                state = State.Back;
                holderAnim.Play(topToBack.name);
                clip = topToBack;
                break;
            case State.Back:
                state = State.Bottom;
                holderAnim.Play(backToBottom.name);
                clip = backToBottom;
                break;
            case State.Bottom:
                state = State.Front;
                holderAnim.Play(bottomToFront.name);
                clip = bottomToFront;
                break;
            // Front, or any value not listed above, steps back to Top.
            default:
                state = State.Top;
                holderAnim.Play(frontToTop.name);
                clip = frontToTop;
                break;
        }

        StartCoroutine(EnableChange(clip.length - cancelTime));
    }

    /// <summary>
    /// Returns false during a transition even though state already holds the target, so callers see
    /// no match mid-move.
    /// </summary>
    public bool CheckState(State state) => canChange && state == this.state;

    /// <summary>
    /// The lock is cleared before onChanged is invoked, so handlers can start another change at
    /// once.
    /// </summary>
    IEnumerator EnableChange(float delay) {
        yield return new WaitForSeconds(delay);
        
        canChange = true;
        onChanged.Invoke();
    }
}
