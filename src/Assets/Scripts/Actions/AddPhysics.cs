/*
 * Hands each listed rigidbody to physics, launches it upward, and starts its blink-and-disappear
 * coroutine here.
 */
using UnityEngine;

public sealed class AddPhysics : MonoBehaviour
{
    [SerializeField] private Rigidbody[] bodies;

    public void Physics()
    {
        foreach (var rb in bodies)
        {
            rb.isKinematic = false;
            // VelocityChange ignores mass, so every body gains the same 10 units/s upward at once.
            rb.AddForce(0f, 10f, 0f, ForceMode.VelocityChange);
            StartCoroutine(rb.GetComponent<BlinkAndDisappear>().Blink());
        }
    }
}
