/*
 * When a collider tagged "Pflanzen" leaves this trigger, sets the "cleaned" bool on its Animator.
 */
using UnityEngine;

public sealed class Dirt : MonoBehaviour
{
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Pflanzen"))
        {
            PlayAnimation(other.gameObject);
        }
    }

    private void PlayAnimation(GameObject obj)
    {
        obj.GetComponent<Animator>().SetBool("cleaned", true);
    }
}
