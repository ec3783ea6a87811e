/*
 * Adds an upward push to every live particle each frame, so particles drift upward. The particle
 * buffer is sized once in Awake to the system's maxParticles.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public sealed class ParticleFlow : MonoBehaviour
{
    private ParticleSystem particleSystem;
    private ParticleSystem.Particle[] particles;

    [SerializeField]
    private float drift = 0.01f;

    void Awake()
    {
        particleSystem = GetComponent<ParticleSystem>();
        particles = new ParticleSystem.Particle[particleSystem.main.maxParticles];
    }

    void LateUpdate()
    {
        var count = particleSystem.GetParticles(particles);

        for(int i = 0; i < count; ++i)
        {
            // The push is added per frame with no delta time, so the drift speed follows the frame
            // rate.
            particles[i].velocity += Vector3.up * drift;
        }

        particleSystem.SetParticles(particles, count);
    }
}
