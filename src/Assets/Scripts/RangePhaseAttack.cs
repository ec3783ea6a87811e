/*
 * Entering its state puts the fight into the Range phase; StampferFight then zeroes its timer, so
 * the first projectile fires on its next Update.
 */
using UnityEngine;

// ####################################################################
// #################### Region: Rangeattacke Anfang ###################
// ####################################################################

#region Region: Rangeattacke Anfang
public sealed class RangePhaseAttack : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        StampferFight.self.phase = StampferFight.Phase.Range;
    }
}
#endregion
