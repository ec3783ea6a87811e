/*
 * Fires the grow event of the Getreide on any collider tagged Feld that enters this trigger.
 */
using UnityEngine;

public sealed class RainCloud : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Feld"))
        {
            other.gameObject.GetComponent<Getreide>().grow.Invoke();
        }
    }
}
