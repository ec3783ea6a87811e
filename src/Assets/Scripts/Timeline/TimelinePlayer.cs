/*
 * Plays a cutscene from its initial time after an optional delay. It starts the configured
 * TimedActions and can hide the camera and player audio. Finishing is scheduled by elapsed time,
 * not by the director stopping. FinishTimeline undoes those actions after the remaining duration
 * unless manualFinishTimeline is set, and the finished event fires finishDelay seconds later.
 */
using System.Collections;
using UnityEngine;
using UltEvents;
using UnityEngine.Playables;

public sealed class TimelinePlayer : MonoBehaviour {
    public PlayableDirector timelineAnimation;
    [SerializeField] ActionTiming blockPlayer = ActionTiming.On;
    [SerializeField] ActionTiming hidePlayer = default;
    [SerializeField] ActionTiming hideInventory = ActionTiming.On;
    [SerializeField] ActionTiming disableCamera = default;
    [SerializeField] UltEvent onStart = null;
    [SerializeField] UltEvent finished = null;
    [SerializeField] float startDelay = 0f;
    [SerializeField] float finishDelay = 0f;
    [SerializeField] Transform goalTransform = null;
    [SerializeField]private bool enableCutsceneSnapshotOnStart = false;
    [SerializeField] private float transitionIn = 2f;
    [SerializeField] private bool disableCutsceneSnapshotOnEnd = false;
    [SerializeField] private float transitionOut = 2f;
    /// <summary>
    /// When set, FinishTimeline must be called from elsewhere; the finished event is still fired on
    /// its timer.
    /// </summary>
    [SerializeField] bool manualFinishTimeline = false;

    /// <summary>
    /// Captured once in Awake so that each start rewinds to the same point.
    /// </summary>
    double initialTime;

    void Awake() {
        if (!timelineAnimation) {
            PlayableDirector playableDirector = GetComponent<PlayableDirector>();

            if (playableDirector) {
                timelineAnimation = playableDirector;
            }
        }

        // Needs a director, either assigned or on this object, by the time Awake runs.
        initialTime = timelineAnimation.initialTime;
    }

    void StartTimelineDelayed(float delay = 1f) {
        StartCoroutine(StartingTimelineDelayed(delay));
    }

    IEnumerator StartingTimelineDelayed(float delay) {
        yield return new WaitForSeconds(delay);

        StartTimelineDefault();
    }

    public void StartTimeline() {
        if (startDelay > 0f) {
            StartTimelineDelayed(startDelay);
            return;
        }

        StartTimelineDefault();
    }

    void StartTimelineDefault() {
        // Runs before the null check, so player actions stop even when no timeline is set.
        PlayerInfo.GetMainPlayer().StopActions();

        if (!timelineAnimation) {
            Debug.LogError("No timeline animation for timeline player on object " + name);
            return;
        }

        timelineAnimation.time = initialTime;
        TimedActions.Start(blockPlayer, hidePlayer, hideInventory);

        // Camera hiding and player audio are switched off together here and restored together in
        // FinishTimeline.
        if (TimedActions.CanStart(disableCamera)) {
            PlayerInfo.cameraHidden = true;
            PlayerInfo.usePlayerAudio = false;
        }

        onStart.Invoke();

        timelineAnimation.Play();

        if (enableCutsceneSnapshotOnStart) {
            PlayerInfo.settings.audio.cutsceneSnapshot.TransitionTo(transitionIn);
        }

        // Remaining play time: a duration of 10 with initialTime 2 gives 8 seconds.
        float duration = (float) (timelineAnimation.duration - timelineAnimation.initialTime);

        if (!manualFinishTimeline) {
            Utilities.InvokeDelayed(this, FinishTimeline, duration);
        }

        // With finishDelay 1.5, the finished event fires at 9.5 seconds, whether or not
        // FinishTimeline was scheduled automatically.
        Utilities.InvokeDelayed(this, FinishEvents, duration + finishDelay);
    }

    public void FinishTimeline() {
        TimedActions.End(blockPlayer, hidePlayer, hideInventory);

        if (goalTransform) {
            PlayerInfo.MoveMainPlayer(goalTransform);
        }

        PlayerInfo.UnloadUnusedAssets();

        if (TimedActions.CanStop(disableCamera)) {
            PlayerInfo.cameraHidden = false;
            PlayerInfo.usePlayerAudio = true;
        }

        // Independent of enableCutsceneSnapshotOnStart; either flag can be set on its own.
        if (disableCutsceneSnapshotOnEnd) {
            PlayerInfo.settings.audio.defaultSnapshot.TransitionTo(transitionOut);
        }
    }

    void FinishEvents() {
        finished.Invoke();
    }
}
