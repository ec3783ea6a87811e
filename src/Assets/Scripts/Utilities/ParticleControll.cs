/*
 * Lets callers toggle emission and play, pause or stop a particle system, picked by its index in
 * the inspector array.
 */
using UnityEngine;

public sealed class ParticleControll : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] particleSystems;
    public void EnableEmissionModule(int i)
    {
        // The emission module is a struct that wraps the system, so setting enabled on this copy
        // still changes the particle system.
        var emission = particleSystems[i].emission;
        emission.enabled = true;
    }
    public void DisableEmissionModule(int i)
    {
        var emission = particleSystems[i].emission;
        emission.enabled = false;
    }
    public void PlayParticleSystem(int i)
    {
        particleSystems[i].Play();
    }
    public void PauseParticleSystem(int i)
    {
        particleSystems[i].Pause();
    }
    public void StopParticleSystem(int i)
    {
        particleSystems[i].Stop();
    }

}
