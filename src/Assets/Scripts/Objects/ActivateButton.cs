using UltEvents;
using UnityEngine;

// A button that starts a contraption: once pressed it stays down until the contraption resets it, and for good
// once the contraption has succeeded.
public sealed class ActivateButton : MonoBehaviour
{
    [SerializeField] private UltEvent onActivate;
    [SerializeField] private UltEvent onReset;
    [SerializeField] private UltEvent onSuccess;

    private bool pressed, succeeded;

    public void Press()
    {
        if (pressed)
            return;

        pressed = true;
        onActivate.Invoke();
    }

    public void Reset()
    {
        if (succeeded)
            return;

        pressed = false;
        onReset.Invoke();
    }

    public void Success()
    {
        pressed = succeeded = true;
        onSuccess.Invoke();
    }
}
