/*
 * Plays a named animator state while blocking the player, waits for the clip's length, then sets
 * cutsceneEnded and invokes finished.
 */
using System.Collections;
using UnityEngine;
using UltEvents;

public sealed class CutsceneTrigger : MonoBehaviour {
    [SerializeField]
    Animator animator;
    [SerializeField]
    string animation;
    [SerializeField]
    UltEvent finished;
    [SerializeField]
    bool disableAnimator = true;

    public bool cutsceneEnded { get; set; }

    void Awake() {
        if (!animator) animator = GetComponent<Animator>();
    }

    public void StartAnimation() {
        PlayerInfo.GetMainPlayer().StopActions();
        StartCoroutine(PlayingAnimation());
    }

    IEnumerator PlayingAnimation() {
        PlayerInfo.blocked = true;
        animator.enabled = true;
        animator.Play(animation);
        yield return null;
        // Read one frame after Play, once the requested state is current on layer 0.
        AnimatorClipInfo clipInfo = animator.GetCurrentAnimatorClipInfo(0)[0];

        yield return new WaitForSeconds(clipInfo.clip.length);

        yield return null;
        if (disableAnimator) animator.enabled = false;

        PlayerInfo.blocked = false;
        cutsceneEnded = true;
        finished.Invoke();
    }

    /// <summary>
    /// Disabling or destroying the object mid-cutscene stops the coroutine, so the player must be
    /// unblocked here.
    /// </summary>
    void OnDisable() {
        PlayerInfo.blocked = false;
    }

    void OnDestroy() {
        PlayerInfo.blocked = false;
    }
}
