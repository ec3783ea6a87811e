/*
 * Animator state behaviour that, on entering its state, caches the Stampfer-tagged Animator and
 * StampferHolder, and on leaving it either starts the charge phase during the magma phase or
 * switches that Animator into its range attacks.
 */
using UnityEngine;

// ####################################################################
// #################### Region: Ranged Attacken triggern ##############
// ####################################################################

#region Region: Ranged Attacken triggern
public sealed class RangePhaseActive : StateMachineBehaviour
{
    [SerializeField] private string animTriggerName;

    private Animator holderAnimator;
    /// <summary>
    /// Both cached fields are filled in OnStateEnter, which has to run before OnStateExit on this
    /// instance.
    /// </summary>
    private GameObject stampferHolder;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        holderAnimator = GameObject.FindGameObjectWithTag("Stampfer").GetComponent<Animator>();

        stampferHolder = GameObject.Find("StampferHolder");
        if (stampferHolder.GetComponent<StampferPhases>().magmaPhase)
        {
            // GameObject.Find returns only active objects, so these lookups need EyeFire and
            // EyeFire2 to still be active.
            GameObject.Find("EyeFire").gameObject.SetActive(false);
            GameObject.Find("EyeFire2").gameObject.SetActive(false);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateinfo, int layerindex)
    {
        if (stampferHolder.GetComponent<StampferPhases>().magmaPhase)
        {
            StampferFight.self.phase = StampferFight.Phase.Charge;
        }

        else
        {
            holderAnimator.SetBool("rangePhase", true);
            holderAnimator.SetTrigger(animTriggerName);
        }
    }
}
#endregion
