/*
 * Music region with a fixed ambient flag, priority and settings. With useTrigger on, Enter and
 * Exit activate and deactivate it. With it off, enabling the component activates it. Disabling
 * always deactivates it.
 */
using UnityEngine;

public sealed class TriggerMusicRegion : MusicRegion {
    [SerializeField] bool isAmbient = false;
    [SerializeField] int priority = 0;
    [SerializeField] MusicSettings settings = null;
    [SerializeField] bool useTrigger = true;

    public sealed override bool GetAmbient() {
        return isAmbient;
    }

    public sealed override int GetPriority() {
        return priority;
    }

    public sealed override MusicSettings GetSettings() {
        return settings;
    }

    void Start() {
        Utilities.SetLayer(gameObject, "PlayerTriggerable", true);
    }

    void OnEnable() {
        // Enter and Exit are ignored in this mode, so the region stays active until the component
        // is disabled.
        if (!useTrigger) {
            Activate();
        }
    }

    void OnDisable() {
        Deactivate();
    }

    public void Enter() {
        if (useTrigger) {
            Activate();
        }
    }

    public void Exit() {
        if (useTrigger) {
            Deactivate();
        }
    }
}
