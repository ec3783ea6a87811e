/*
 * Runs a tutorial in stages through OnTalk, OnScan, OnApply and Finish, each taking an index.
 * OnTalk picks the mission index and moves to Scan. A scan of the same index fires its
 * correct-scan event and moves to Apply, while other indices fire wrongEvent. Applying that index
 * moves to Finish, and Finish then fires rightTutorial once. After that, OnTalk plays the
 * onTalkFinished events one after another.
 */
using UnityEngine;
using UltEvents;

public sealed class SeriesDepending : MonoBehaviour {
    [SerializeField] UltEvent[] onTalkFinished;
    [SerializeField] UltEvent[] onTalk;
    [SerializeField] UltEvent[] onCorrectScan;
    [SerializeField] UltEvent rightTutorial;
    [SerializeField] UltEvent wrongEvent;

    /// <summary>
    /// 50 lies outside the 0 to 2 range of the done flags, so the first OnTalk is not filtered as a
    /// repeat for any index other than 50.
    /// </summary>
    int missionIndex = 50;
    int count;
    int scanIndex;
    /// <summary>
    /// -1 lets the first finished-state talk through for any non-negative index.
    /// </summary>
    int alreadyIndex = -1;

    bool foxDone;
    bool minnaDone;
    bool pixDone;

    TutorialState tutorialState;

    public void OnTalk(int index) {
        if (tutorialState == TutorialState.Finished) {
            // The same index twice in a row is skipped. Each other index advances count by one
            // until onTalkFinished runs out.
            if (alreadyIndex == index) return;
            if (count >= onTalkFinished.Length) return;

            onTalkFinished[count].Invoke();
            
            count++;
            alreadyIndex = index;

            return;
        }

        if (index == missionIndex) return;

        // Indices already applied are ignored, so a completed character cannot restart the
        // mission.
        switch (index) {
            case 0 when foxDone:
            case 1 when minnaDone:
            case 2 when pixDone:
                return;
        }

        missionIndex = index;

        tutorialState = TutorialState.Scan;

        onTalk[index].Invoke();
    }

    public void OnScan(int index) {
        // scanIndex is recorded for indices below 3 even when the state is not Scan.
        if (index < 3) scanIndex = index;

        if (tutorialState != TutorialState.Scan) return;

        if (index == missionIndex) {
            onCorrectScan[index].Invoke();
            tutorialState = TutorialState.Apply;
        }
        else wrongEvent.Invoke();
    }

    public void OnApply(int index) {
        // Both Scan and Apply qualify, so applying the right index before scanning it still
        // reaches Finish.
        if ((tutorialState == TutorialState.Scan || tutorialState == TutorialState.Apply) && index == missionIndex) tutorialState = TutorialState.Finish;

        // Done flags for 0 to 2 are set whatever the state or mission index.
        switch (index) {
            case 0:
                foxDone = true;
                break;
            case 1:
                minnaDone = true;
                break;
            case 2:
                pixDone = true;
                break;
            default:
                return;
        }
    }

    public void Finish() {
        if (tutorialState != TutorialState.Finish) return;

        tutorialState = TutorialState.Finished;

        rightTutorial.Invoke();
    }

    private enum TutorialState {
        Talk, Scan, Apply, Finish, Finished
    }
}
