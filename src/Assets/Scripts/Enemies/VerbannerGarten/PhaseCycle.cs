/*
 * On state entry, raises a per-phase counter by one up to a cap. Phases 0 and 1 raise maxShots up
 * to highestPossibleShots, phase 2 raises maxRingOfFire up to highestPossibleRings, and any other
 * phase changes nothing.
 */
using UnityEngine;

public sealed class PhaseCycle : StateMachineBehaviour
{
    [SerializeField]
    private string phase;

    [SerializeField]
    private string phaseCycle;

    [SerializeField]
    private string maxShots;

    [SerializeField]
    private string maxRingOfFire;

    [SerializeField]
    private int highestPossibleShots;

    [SerializeField]
    private int highestPossibleRings;

    public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch(animator.GetInteger(phase))
        {
            case 0:
            // Phase 0 falls through to phase 1. With maxShots at 3 and highestPossibleShots 3, the
            // counter stays at 3.
            case 1: if(animator.GetInteger(maxShots) < highestPossibleShots) animator.SetInteger(maxShots, animator.GetInteger(maxShots) + 1); break;
            case 2: if(animator.GetInteger(maxRingOfFire) < highestPossibleRings) animator.SetInteger(maxRingOfFire, animator.GetInteger(maxRingOfFire) + 1); break;
        }
    }
}
