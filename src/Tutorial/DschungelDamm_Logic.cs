/*
 * Opens or closes a dam by comparing the essences on two EssenceObjects, using each essence's
 * position in an ordered array as its weight. Whenever either object applies an essence,
 * CheckIfSolved ranks both. A heavier ring opens the dam, a heavier schott closes it, and a tie
 * does nothing. Each change plays the dam animation and the top waterfall state at once. It also
 * starts coroutines that later switch to the bottom waterfall state and set the water level flag.
 */
using System.Collections;
using System;
using UltEvents;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public sealed class DschungelDamm_Logic : MonoBehaviour
{
    [SerializeField] private Animator damAnimator;
    [SerializeField] private Animator waterfallAnimator;

    [SerializeField] private EssenceObject ring;
    [SerializeField] private EssenceObject schott;
    [SerializeField] Essence[] essencesByWeight;
    
    [SerializeField] private WaveSwitcher waterLevel;
    [Serializable]
    private struct DamAnimations
    {
        public string open;
        public string close;
    }
    [SerializeField]private DamAnimations damAnimations;
    
    [Serializable]
    private struct WaterfallAnimations
    {
        public string openedTop;
        public string openedBottom;
        public string closedTop;
        public string closedBottom;
        public float openDelay;
        public float closeDelay;
        public float riseDelay;
        public float declineDelay;
    }
    [SerializeField]private WaterfallAnimations waterfallAnimations;
    
    [SerializeField]private UltEvent onOpen;
    [SerializeField]private UltEvent onClose;

    private void Start() 
    {
        ring.applyEvent += CheckIfSolved;
        schott.applyEvent += CheckIfSolved;
    }

    /// <summary>
    /// Weight is the index of the essence in essencesByWeight, so later entries weigh more; an
    /// essence not in the array gets -1, lighter than any listed one.
    /// </summary>
    public int Weight(Essence essence)
    {
        return Array.FindIndex(essencesByWeight, e => e == essence);
    }
    
    private void CheckIfSolved()
    {
        var schottWeight = Weight(schott.currentEssence);
        var ringWeight = Weight(ring.currentEssence);
        if (ringWeight == schottWeight)
        {
            return;
        }

        if (ringWeight > schottWeight)
        {
            // Returning when layer 0 is already in the open state keeps a repeated heavier ring
            // from restarting the animation and the delayed coroutines.
            if (damAnimator.GetCurrentAnimatorStateInfo(0).IsName(damAnimations.open))
            {
                return;
            }
            onOpen.Invoke();
            damAnimator.Play(damAnimations.open);
            StartCoroutine(WaterlevelDelay(waterfallAnimations.riseDelay, true));
            waterfallAnimator.Play(waterfallAnimations.openedTop);
            StartCoroutine(ExecuteAfterTime(waterfallAnimations.openDelay, waterfallAnimations.openedBottom));
        }
        else
        {
            if (damAnimator.GetCurrentAnimatorStateInfo(0).IsName(damAnimations.close))
            {
                return;
            }
            onClose.Invoke();
            damAnimator.Play(damAnimations.close);
            StartCoroutine(WaterlevelDelay(waterfallAnimations.declineDelay, false));
            waterfallAnimator.Play(waterfallAnimations.closedTop);
            StartCoroutine(ExecuteAfterTime(waterfallAnimations.closeDelay, waterfallAnimations.closedBottom));
        }
    }

    /// <summary>
    /// Each call starts its own coroutine and none are stopped here, so delayed plays from earlier
    /// calls still run when their time comes.
    /// </summary>
    IEnumerator ExecuteAfterTime(float time, string animationState)
    {
        yield return new WaitForSeconds(time);
        waterfallAnimator.Play(animationState);
    }

    IEnumerator WaterlevelDelay(float delayTime, bool status)
    {
        yield return new WaitForSeconds(delayTime);
        waterLevel.open = status;
    }
}
