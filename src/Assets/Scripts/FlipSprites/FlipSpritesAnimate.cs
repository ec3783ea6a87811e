/*
 * Cycles a FlipSprites component between an idle animation set and an occasional context animation
 * on a timer. A coroutine started on enable waits briefly, starts the idle set and, for the
 * cheering types, repeatedly waits the idle duration. It then plays a random clip from the
 * candidate list for a random time before returning to idle. Other types stay on idle and end the
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public sealed class FlipSpritesAnimate : MonoBehaviour
{
    [SerializeField]
    private FlipType flipType;
    [SerializeField]
    private FlipSpritesAnimationSet idleAnimationSet;
    [SerializeField]
    private float minSwitchDuration = 2;
    [SerializeField]
    private float maxSwitchDuration = 5;
    [SerializeField]
    private float defaultIdleDuration = 5;

    [SerializeField]
    private PlayerAnimationInfo animationInfo;

    private FlipSprites flipSprites;

    void Awake() => flipSprites = GetComponent<FlipSprites>();
    void OnEnable() => StartCoroutine(Switching());

    IEnumerator Switching()
    {
        // The short wait leaves time before the first Animate call.
        yield return new WaitForSeconds(0.1f);
        flipSprites.Animate(idleAnimationSet);
        AnimationSettings[] animationSettings;
        switch (flipType)
        {
            case FlipType.WithCheering:
            case FlipType.All:
                // Only the first context-specific clip is a candidate, so the random pick below
                // always chooses index 0.
                animationSettings = new[] { animationInfo.contextSpecific[0] };
                break;
            default:
                yield break;
        }

        // Cached once and reused every loop pass.
        var defaultIdleWaiter = new WaitForSeconds(defaultIdleDuration);
        while (true)
        {
            yield return defaultIdleWaiter;
            var index = Random.Range(0, animationSettings.Length);
            flipSprites.Animate(animationSettings[index]);

            // The float overload returns a value between min and max inclusive.
            yield return new WaitForSeconds(Random.Range(minSwitchDuration, maxSwitchDuration));

            flipSprites.Animate(idleAnimationSet);
        }
    }

    enum FlipType
    {
        Idle,
        WithCheering,
        WithSpecialIdle,
        All
    }
}
