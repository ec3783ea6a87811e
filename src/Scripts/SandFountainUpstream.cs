/*
 * Pushes rigidbodies upward each physics step they stay in this trigger, three times as hard while
 * they fall: power 5 gives 15 when falling.
 */
using UnityEngine;

public sealed class SandFountainUpstream : MonoBehaviour
{
    [SerializeField] private float upstreamPower = 5f;
    public void OnTriggerStay(Collider other)
    {
        var otherRB = other.attachedRigidbody;
        if (!otherRB) return;
        var k = otherRB.velocity.y < 0f ? 3f * upstreamPower : upstreamPower;
        otherRB.AddForce(Vector3.up * k, ForceMode.Force);
    }
}
