/*
 * Bursts particle emission for a quarter second whenever this object's position crosses into or
 * out of the assigned SphereRegion.
 */
using UnityEngine;
using System.Collections;

public sealed class EssenceEffect : MonoBehaviour
{
    [HideInInspector] public SphereRegion region;

    /// <summary>
    /// Last known inside state; each frame it is compared with the current one to detect a
    /// crossing.
    /// </summary>
    private bool inRegion;

    private static float time = 0.25f;
    private static WaitForSeconds waiter = new WaitForSeconds(time);

    private ParticleSystem system;
    private ParticleSystem.EmissionModule emission;
    private Coroutine disablingEmission;

    private void Awake()
    {
        system = GetComponent<ParticleSystem>();
        emission = system.emission;
        emission.enabled = false;
    }

    private void Update()
    {
        if (region && region.Contains(transform.position) != inRegion)
        {
            Utilities.Toggle(ref inRegion);

            emission.enabled = true;
            // Restarting the coroutine extends the burst when crossings come close together.
            if (disablingEmission != null) StopCoroutine(disablingEmission);
            disablingEmission = StartCoroutine(DisablingEmission());
        }
    }

    private IEnumerator DisablingEmission()
    {
        yield return waiter;
        emission.enabled = false;
    }
}
