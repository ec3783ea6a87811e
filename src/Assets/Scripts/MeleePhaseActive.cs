/*
 * Animator state behaviour that, when its state exits, clears rangePhase on the Stampfer-tagged
 * Animator, sets the fight phase and then fires the configured trigger on that Animator.
 */
using UnityEngine;

// ####################################################################
// #################### Region: MeleeActive ########################
// ####################################################################

#region Region: MeleeActive
public sealed class MeleePhaseActive : StateMachineBehaviour
{
    [SerializeField] private string animTriggerName;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateinfo, int layerindex)
    {
        var otherAnimator = GameObject.FindGameObjectWithTag("Stampfer").GetComponent<Animator>();
        otherAnimator.SetBool("rangePhase", false);

        var holder = GameObject.Find("StampferHolder");
        var phases = holder.GetComponent<StampferPhases>();
        var magma = phases.magmaPhase;
        // In the magma phase the fight waits instead of punching; entering Melee makes
        // StampferFight reset its punch timer to 2 seconds and its count to 0.
        StampferFight.self.phase = magma ? StampferFight.Phase.Wait : StampferFight.Phase.Melee;

        otherAnimator.SetTrigger(animTriggerName);
    }
}
#endregion
