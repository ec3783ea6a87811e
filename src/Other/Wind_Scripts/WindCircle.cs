/*
 * Pushes a Player inside this trigger radially away from this object with velocity dir *
 * windStrength / (1 + dir.sqrMagnitude).
 */
using UnityEngine;

public sealed class WindCircle : MonoBehaviour
{
    [SerializeField]
    private float windStrength;

    private void OnTriggerStay(Collider other)
    {
        var player = other.GetComponent<Player>();

        if(!player)
            return;
        var dir = other.transform.position - transform.position;
        float force = windStrength / (1 + dir.sqrMagnitude);
        player.externalRestVelocity = dir * force;
    }
}
