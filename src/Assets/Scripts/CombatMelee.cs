/*
 * Animator state behaviour that, when its state exits, looks up the object named StampferHolder
 * and fires the configured trigger on that object's Animator, chaining one animation into another.
 */
using UnityEngine;

// ####################################################################
// #################### Region: Stekerei Trigger ######################
// ####################################################################

#region Region: Stekerei Trigger
public sealed class CombatMelee : StateMachineBehaviour
{
    [SerializeField] private string animTriggerName;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateinfo, int layerindex)
    {
        var holderAnimator = GameObject.Find("StampferHolder").GetComponent<Animator>();
        holderAnimator.SetTrigger(animTriggerName);
    }
}
#endregion
