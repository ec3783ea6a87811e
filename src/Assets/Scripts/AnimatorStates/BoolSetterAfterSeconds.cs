/*
 * Sets an Animator bool once a state has run for a configured delay. Entry saves the delay, and
 * each update subtracts frame time from it. At zero or below, the bool is set again on every
 * frame. Exit restores the saved delay.
 */
using UnityEngine;

public sealed class BoolSetterAfterSeconds : StateMachineBehaviour {
    [SerializeField] float changeAfterSeconds = 0f;
    [SerializeField] string parameter = null;
    [SerializeField] bool value = false;
    float timeSaved;

    public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        timeSaved = changeAfterSeconds;
    }

    public sealed override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (changeAfterSeconds > 0f) {
            changeAfterSeconds -= Time.deltaTime;
        }

        if (changeAfterSeconds <= 0f) {
            animator.SetBool(parameter, value);
        }
    }

    public sealed override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        changeAfterSeconds = timeSaved;
    }
}
