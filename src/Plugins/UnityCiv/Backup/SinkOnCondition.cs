/*
 * Moves this object down from its starting local position by up to sinkOffset on Sink(true), and
 * back up on Sink(false), at sinkSpeed units per second. A four-state machine tracks the motion.
 * sinkEvent and unsinkEvent fire when movement starts from rest. sunkenEvent and unsunkenEvent
 * fire when the object reaches the bottom or returns to the start.
 */
using UltEvents;
using UnityEngine;

public sealed class SinkOnCondition : MonoBehaviour {
    public UltEvent sunkenEvent;
    public UltEvent unsunkenEvent;
    public UltEvent sinkEvent;
    public UltEvent unsinkEvent;

    [SerializeField] float sinkOffset;

    Vector3 startPosition;
    float currentSinkOffset;
    
    [SerializeField] float sinkSpeed;
    SinkState sinkState = SinkState.Unsunken;

    enum SinkState {
        Sunken, Unsunken, Sinking, Unsinking
    }

    void Awake() => startPosition = transform.localPosition;

    public void Sink(bool sink) {
        if(sink) {
            // Repeated requests in the same direction are ignored. Reversing mid-way continues
            // from the current offset without firing the start event.
            if (sinkState == SinkState.Sunken || sinkState == SinkState.Sinking) return;

            if (sinkState == SinkState.Unsunken) sinkEvent.Invoke();

            sinkState = SinkState.Sinking;
        }
        else {
            if (sinkState == SinkState.Unsunken || sinkState == SinkState.Unsinking) return;

            if (sinkState == SinkState.Sunken) unsinkEvent.Invoke();

            sinkState = SinkState.Unsinking;
        }
    }

    void Update() {
        switch (sinkState) {
            case SinkState.Sinking:
                currentSinkOffset += Time.deltaTime * sinkSpeed;
                
                // Overshoot is clamped. Offset 0.9 with speed 2 over a 0.1 s frame gives 1.1,
                // which is clamped to a sinkOffset of 1.
                if(currentSinkOffset > sinkOffset) {
                    currentSinkOffset = sinkOffset;
                    sinkState = SinkState.Sunken;
                    sunkenEvent.Invoke();
                }
                
                break;
            case SinkState.Unsinking:
                currentSinkOffset -= Time.deltaTime * sinkSpeed;
                
                if(currentSinkOffset < 0) {
                    currentSinkOffset = 0;
                    sinkState = SinkState.Unsunken;
                    unsunkenEvent.Invoke();
                }
                
                break;
        }

        // Position is rewritten every frame, even at rest, so any other change to this local
        // position is overridden.
        transform.localPosition = startPosition + Vector3.down * currentSinkOffset;
    }
}
