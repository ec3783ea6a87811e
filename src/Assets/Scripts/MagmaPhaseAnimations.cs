/*
 * Animator state behaviour that turns on StampferHolder's magma phase when its state exits; the
 * StampferPhases setter then swaps in the magma materials and eye fires, and repeat exits change
 * nothing.
 */
using UnityEngine;

// ####################################################################
// #################### Region: MagmaPhase ############################
// ####################################################################

#region Region: MagmaPhase
public sealed class MagmaPhaseActive : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateinfo, int layerindex)
    {
        var holder = GameObject.Find("StampferHolder");
        var phases = holder.GetComponent<StampferPhases>();
        phases.magmaPhase = true;
    }
}
#endregion
