/*
 * Animator state behaviour that enables the PlattformHolder Animator when its state starts and
 * fires the configured trigger on it when the state ends.
 */
using UnityEngine;

// ####################################################################
// #################### Region: Plattformdecay ########################
// ####################################################################

#region Region: Plattformdecay
public sealed class DecayPlattform : StateMachineBehaviour
{
    [SerializeField] private string triggerName;
    /// <summary>
    /// Cached in OnStateEnter and used in OnStateExit, so exit depends on enter having run first
    /// for this instance.
    /// </summary>
    private Animator plattformAnim;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var holder = GameObject.Find("PlattformHolder");
        plattformAnim = holder.GetComponent<Animator>();
        plattformAnim.enabled = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        plattformAnim.SetTrigger(triggerName);
    }
}
#endregion
