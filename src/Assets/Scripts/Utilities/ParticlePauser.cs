/*
 * Switches all child particle systems on and off from the public on flag. Start stops them if on
 * begins false. Update plays or stops them whenever on differs from the state it last applied.
 */
using UnityEngine;

public sealed class ParticlePauser : MonoBehaviour
{
    public bool on = false;
    /// <summary>
    /// Starts false. If on starts true, the first Update plays the systems. If on starts false,
    /// Start has already stopped them and Update does nothing until on changes.
    /// </summary>
    private bool currentOn = false;
    private void Start()
    {
        if(on == false)
        {
            var currentParticleSystems = GetComponentsInChildren<ParticleSystem>();
            foreach (var currentParticleSystem in currentParticleSystems)
            {
                currentParticleSystem.Stop();
            }
        }
    }
    public void Update()
    {
        if (on != currentOn)
        {
            currentOn = on;
            if (on)
            {
                // Children are searched again on each change, so systems added later are included.
                var currentParticleSystems = GetComponentsInChildren<ParticleSystem>();
                foreach (var currentParticleSystem in currentParticleSystems)
                {
                    currentParticleSystem.Play();
                }
                return;
            }
            var currentParticleSystems2 = GetComponentsInChildren<ParticleSystem>();
            foreach (var currentParticleSystem in currentParticleSystems2)
            {
                currentParticleSystem.Stop();
            }
        }
    }
}
