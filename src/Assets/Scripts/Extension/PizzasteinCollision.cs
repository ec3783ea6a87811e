/*
 * On any collision, enables the Animator, makes the Rigidbody kinematic so physics stops moving
 * it, plays the particles and activates schein.
 */
using UnityEngine;

public class PizzasteinCollision : MonoBehaviour
{
    private void OnCollisionEnter(Collision col) {
        GetComponent<Animator>().enabled = true;
        GetComponent<Rigidbody>().isKinematic = true;

        GetComponent<Rigidbody>().isKinematic = true;

        particleSystem.Play();
        schein.SetActive(true);
    }

    public ParticleSystem particleSystem;
    public GameObject schein;
}
