/*
 * Writes the inspector colour into the start colour of every listed particle system each frame.
 * Changes to particleColor therefore reach newly emitted particles.
 */
using UnityEngine;

public sealed class ParticleColorChanger : MonoBehaviour
{
    [SerializeField]
    private Color particleColor;

    private int particleCount;
    [SerializeField]
    private ParticleSystem[] particleSystems;

    private void Update()
    {
        // Iteriere durch alle Partikelsysteme
        foreach (ParticleSystem ps in particleSystems)
        {
            var main = ps.main;
            main.startColor = particleColor;
        }
    }

}
