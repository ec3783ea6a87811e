/*
 * Stops this object's particle system activationDuration seconds after DeactivateParticleSystem is
 * called. Each call starts its own independent timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleCoinGlitter : MonoBehaviour
{
    public float activationDuration = 2f;

    public void DeactivateParticleSystem()
    {
        StartCoroutine(DeactivateAfterDuration());
    }

    IEnumerator DeactivateAfterDuration()
    {
        yield return new WaitForSeconds(activationDuration);
        GetComponent<ParticleSystem>().Stop();
    }
}
