/*
 * On each damage effect, this Destructible variant frees the next rigidbody in the array and
 * pushes it with a random impulse, optionally starting its matching blink-and-disappear coroutine.
 */
using UnityEngine;

public sealed class DestructiblePartsFallOff : Destructible
{
    [SerializeField]
    private byte partsVelocityMinimum = 10;

    [SerializeField]
    private byte partsVelocityMaximum = 20;

    [SerializeField]
    private Rigidbody[] bodies;

    [SerializeField]
    private bool blinksAndDisappears;

     [SerializeField]
     private BlinkAndDisappear[] blinkAndDisappearScripts; //Can be null if blinks is set to false

    private int hitCouter;
    private int bodiesLength;

    protected override sealed void InitDestructible()
    {
        bodiesLength = bodies.Length;
    }

    protected override sealed void DamageEffects()
    {
        bodies[hitCouter].isKinematic = false;
        // Each axis gets its own random value; the byte fields pick the int overload, whose
        // maximum is exclusive, so 10 and 20 give 10 to 19.
        bodies[hitCouter].AddForce(Random.Range(partsVelocityMinimum, partsVelocityMaximum), Random.Range(partsVelocityMinimum, partsVelocityMaximum), Random.Range(partsVelocityMinimum, partsVelocityMaximum), ForceMode.Impulse);

        if (blinksAndDisappears)
        {
            // The scripts array is indexed by the same counter, so it needs at least as many
            // entries as bodies.
            StartCoroutine(blinkAndDisappearScripts[hitCouter].Blink());
        }

        hitCouter++;
        // The counter wraps after the last body, so a fifth hit on four bodies reuses index 0.
        if (hitCouter >= bodiesLength)
        {
            hitCouter -= bodiesLength;
        }
    }
}
