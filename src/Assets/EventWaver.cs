/*
 * Maps each wave factor linearly from closeValue to openValue and raises the serialized event with
 * that value, so any listener can follow the wave.
 */
using UnityEngine;
using UltEvents;

public sealed class EventWaver : Waver
{
    [System.Serializable]
    private class Event : UltEvent<float>
    {
    }

    [SerializeField] private float closeValue = default;
    [SerializeField] private float openValue = 1;
    [SerializeField] private Event changeEvent = null;
    
    protected sealed override void SetFactor(float factor)
    {
        changeEvent.Invoke(Mathf.Lerp(closeValue, openValue, factor));
    }
}
