/*
 * Watches up to three EssenceObjects as a sum and two addends. When any of them applies an
 * essence, it waits to the end of the frame, turns each current essence into its 1-based position
 * in essences, and if sum equals add1 + add2 plays the start clip, stops the timer, resets the
 * objects, marks the segment solved and fires onFinish. A missing addend or essence counts as 0.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class DominoSegmentController : MonoBehaviour
{
    [SerializeField] 
    private int segmentIndex;

    [SerializeField]
    private EssenceObject sum, add1, add2;
    [SerializeField]
    private Essence[] essences;

    [SerializeField]
    private Timer timer;
    
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private AnimationClip startClip;

    [SerializeField]
    private GameObject animationParent;
    [SerializeField]
    private bool adaptAnimationSpeed;

    private bool isSolved;
    [SerializeField]
    private UltEvent onFinish;

    private bool ignoreMatch;
    
    private void Awake()
    {
        if (adaptAnimationSpeed)
        {
            // Scales playback against the parent's z scale: speed 1 with scale z 2 becomes 0.5.
            anim.speed = anim.speed / animationParent.transform.localScale.z;
        }
    }

    private void Start()
    {
        // Null checks let a segment use only some of the three objects; missing ones contribute 0.
        if(sum)
            sum.applyEvent += CheckMatch;
        if(add1)
            add1.applyEvent += CheckMatch;
        if(add2)
            add2.applyEvent += CheckMatch;
    }

    public void ActivateEssences()
    {
        if(sum)
            sum.enabled = true;
        if(add1)
            add1.enabled = true;
        if(add2)
            add2.enabled = true;
    }
    
    private void CheckMatch()
    {
        // Set by ResetDomino so apply events raised while resetting do not start a check.
        if (ignoreMatch)
            return;
        
        // Once solved, later essence changes no longer trigger checks, and ResetDomino does not
        // clear this.
        if (isSolved)
            return;
        
        StartCoroutine(CheckingMatch());
        

    }

    private IEnumerator CheckingMatch()
    {
        // Waiting to the end of the frame lets every essence change made this frame land before
        // values are read.
        yield return new WaitForEndOfFrame();
        byte sumNum = CalculateValue(sum);

        // With no valued essence on the sum nothing happens, not even a timer restart.
        if (sumNum == 0)
            yield break;
        
        // Any valued sum restarts the timer, even when the addends do not match.
        timer.RestartTimer();
        byte add1Num = CalculateValue(add1);
        byte add2Num = CalculateValue(add2);



        // With essences [A, B, C], sum C (3), add1 A (1) and add2 B (2) give 3 == 1 + 2, so the
        // segment is solved.
        if (sumNum != add1Num + add2Num)
            yield break;
        
        anim.Play(startClip.name);
        timer.StopTimer();
        
        sum.ResetDefault();
        if(add1)
            add1.ResetDefault();
        if(add2)
            add2.ResetDefault();
        isSolved = true;
        onFinish.Invoke();


    }

    private void SetEssence(EssenceObject obj, byte number)
    {
        if (number <= 0)
            return;
        obj.TryChangeEssence(essences[number-1]);
    }

    private byte CalculateValue(EssenceObject obj)
    {
        // Returns 0 when the object is missing or holds no essence, and also when its essence is
        // not in the list.
        if (!obj || !obj.currentEssence)
            return 0;
        
        for (byte i = 1; i <= essences.Length; i++)
        {
            // The first matching entry wins, so a duplicate essence in the array takes its lower
            // position.
            if (essences[i-1] == obj.currentEssence)
                return i;
        }
        return 0;
    }

    public void ResetDomino()
    {
        ignoreMatch = true;
        // sum has no null check here, unlike the addends, so a segment that is reset needs its sum
        // object.
        sum.ResetToDefault();
        if(add1)
            add1.ResetToDefault();
        if(add2)
            add2.ResetToDefault();
        
        ignoreMatch = false;

    }
    
    
    
}
