/*
 * Animator state behaviour that, as its state exits, finds the object named WasserfallStampfer and
 * fires the configured trigger on its Animator, handing the sequence on to that animation.
 */
using UnityEngine;

// ####################################################################
// #################### Region: Lava runterpumpen #####################
// ####################################################################

#region Region: Lava runterpumpen
public sealed class LavaFallBehavior : StateMachineBehaviour
{
    [SerializeField] private string animTriggerName;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateinfo, int layerindex)
    {
        var anim = GameObject.Find("WasserfallStampfer").GetComponent<Animator>();
        anim.SetTrigger(animTriggerName);
    }
}
#endregion
