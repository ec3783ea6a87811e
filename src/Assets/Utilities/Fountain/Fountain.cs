/*
 * Raises or lowers a fountain when its EssenceObject applies an essence: wood raises a lowered
 * fountain, stone lowers a raised one, and the animator's isDown flag follows the state.
 */
using UnityEngine;
using UltEvents;
public sealed class Fountain : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public enum State {
        Down,
        Up
    }

    private EssenceObject essenceObject;

    [SerializeField]
    private Essence woodEssence;
    [SerializeField]
    private Essence stoneEssence;

    public State state = State.Down;

    [SerializeField] private UltEvent onStateSwitch;

    private void Awake() {
        essenceObject = GetComponent<EssenceObject>();
        essenceObject.applyEvent += UpdateState;
    }

    public void UpdateState() {
        switch (state) {
            case State.Down:
                if (essenceObject.currentEssence == woodEssence) {
                    state = State.Up;
                    animator.SetBool("isDown", false);
                }
                break;
            case State.Up:
                if (essenceObject.currentEssence == stoneEssence) {
                    state = State.Down;
                    animator.SetBool("isDown", true);
                }
                break;
        }
        // Fires on every call, even when the essence left the state unchanged.
        onStateSwitch.Invoke();
    }

    public void SetSolved() {
        // Applies stone and then updates, so a raised fountain ends up Down if the change took
        // effect.
        essenceObject.TryChangeEssence(stoneEssence);
        UpdateState();
    }
}
