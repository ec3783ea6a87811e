/*
 * Keeps a phase clamped to 0 to 1 and applies it to the wavers on Start. Each Change call shifts
 * it by amount times changeFactor.
 */
using UnityEngine;

public sealed class WaveChanger : WaveModifier
{
    [SerializeField] float phase;
    [SerializeField] private float changeFactor = 1f;
    
    void Start()
    {
        SetWaverPhase(phase);
    }

    public void Change(float amount)
    {
        phase += amount * changeFactor;
        phase = Mathf.Clamp(phase, 0f, 1f);
        SetWaverPhase(phase);
    }
}
