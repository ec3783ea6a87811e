using UnityEngine;

public sealed class ParticlesOnCollison : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particles;
    
    private void OnTriggerEnter(Collider col)
    {
        // Rewinding to 0 makes each trigger entry restart the effect from its beginning.
        particles.time = 0.0f; // Setze die Zeit des Partikel-Systems auf 0 zurück 
        particles.Play(); // Starte das Partikel-System
    }
}
