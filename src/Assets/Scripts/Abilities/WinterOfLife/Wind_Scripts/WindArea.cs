/*
 * Pushes any Player inside this trigger along the origin's forward axis by setting its
 * externalRestVelocity to windStrength / (1 + distance) from the origin.
 */
using UnityEngine;

public sealed class WindArea : MonoBehaviour
{
    [SerializeField]
    private float windStrength;

    [SerializeField] 
    private Transform origin;
    
    private void OnTriggerStay(Collider other)
    {
        var player = other.GetComponent<Player>();

        if(!player)
            return;
        float distance = Vector3.Distance(origin.position, other.transform.position);
        // With windStrength 8, a player 3 units from the origin gets force 8 / 4 = 2, and at the
        // origin itself the full 8.
        float force = windStrength / (1 + distance);
        player.externalRestVelocity = (origin.forward * force);
    }
}
