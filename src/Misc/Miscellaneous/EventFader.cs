/*
 * Runs fadeEvent as the callback of a fade, using the assigned Fader or, without one, PlayerInfo's
 * fade. When that fade is already running, the event runs at once if force is set and is dropped
 * otherwise.
 */
using UltEvents;
using UnityEngine;

public sealed class EventFader : MonoBehaviour {
    [SerializeField]
    private Fader fader;
    [SerializeField]
    private UltEvent fadeEvent;
    [SerializeField]
    private bool force;

    public void Fade() {
        if(fader) {
            if(fader.isFading) {
                if(force)
                    fadeEvent.Invoke();
            } else
                fader.Fade(() => fadeEvent.Invoke());
        } else {
            if(PlayerInfo.isFading) {
                if(force)
                    fadeEvent.Invoke();
            } else
                PlayerInfo.Fade(() => fadeEvent.Invoke());
        }
    }
}
