/*
 * Starts this object's Animator when a collider tagged Stein enters its trigger, then turns this
 * component off; colliders with other tags are ignored.
 */
using UnityEngine;

// ####################################################################
// #################### Region: FallenderKristall ######################
// ####################################################################

#region Region: FallenderKristall
public sealed class FallingKristall : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Stein"))
        {
            return;
        }

        gameObject.GetComponent<Animator>().enabled = true;
        enabled = false;
    }
}
#endregion
