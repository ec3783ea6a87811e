/*
 * Checks whether every listed SlotController sits, unlocked, in one of its accepted states.
 * onSolved fires on the change to solved and onInvalid on the change back. Repeated calls with an
 * unchanged result fire nothing.
 */
using UnityEngine;
using UltEvents;

public sealed class SlotControllerChecker : MonoBehaviour {
    [SerializeField] SlotControllerInfo[] infos;
    [SerializeField] UltEvent onSolved;
    [SerializeField] UltEvent onInvalid;

    bool solved;

    public void Check() {
        foreach (SlotControllerInfo info in infos) {
            bool find = false;

            foreach (SlotController.State state in info.expected) {
                if (info.controller.CheckState(state)) {
                    find = true;
                    break;
                }
            }

            // One failing controller ends the check, and an empty expected list always fails. With
            // no infos at all, the first Check reports solved.
            if (!find) {
                if (solved) {
                    solved = false;
                    onInvalid.Invoke();
                }

                return;
            }
        }

        if (solved) return;

        solved = true;
        onSolved.Invoke();
    }

    [System.Serializable]
    struct SlotControllerInfo {
        public SlotController controller;
        public SlotController.State[] expected;
    }
}
