/*
 * Counts how many listed SinkOnCondition objects are fully sunk, firing startEvent once all are
 * and stopEvent when one leaves that full set.
 */
using UltEvents;
using UnityEngine;

public sealed class MultiSunkenAction : MonoBehaviour {
    [SerializeField] SinkOnCondition[] sinkObjects;
    [SerializeField] UltEvent startEvent;
    [SerializeField] UltEvent stopEvent;

    int sunken;

    void Start() {
        foreach (SinkOnCondition sink in sinkObjects) {
            sink.sunkenEvent += AddSunken;
            sink.unsinkEvent += RemoveSunken;
        }
    }

    void AddSunken() {
        if (++sunken == sinkObjects.Length) startEvent.Invoke();
    }

    void RemoveSunken() {
        // The count is compared before decrementing, so with 3 objects only the drop from 3 to 2
        // fires stopEvent.
        if (sunken-- == sinkObjects.Length) stopEvent.Invoke();
    }
}
