/*
 * Restarts one of two particle systems whenever anything enters the trigger, picked by the
 * controller's combo stage; any other stage plays nothing. Setting time to 0 rewinds a system that
 * may still be playing.
 */
using UnityEngine;

public sealed class ParticlesOnHalfpipeCombo : MonoBehaviour
{
    [SerializeField] private ParticleSystem particlesCombo1;
    [SerializeField] private ParticleSystem particlesCombo2;
    [SerializeField] private HalfpipeController controller;

    private void OnTriggerEnter(Collider col)
    {
        switch (controller.comboStage)
        {
            case HalfpipeController.ComboStage.Stage1:
                particlesCombo1.time = 0;
                particlesCombo1.Play();
                break;
            case HalfpipeController.ComboStage.Stage2:
                particlesCombo2.time = 0;
                particlesCombo2.Play();
                break;
        }
    }
}
