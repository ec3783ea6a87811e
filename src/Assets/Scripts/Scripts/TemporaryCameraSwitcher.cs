/*
 * The coroutine runs enter, switches the camera to target and holds it there. It then switches
 * back by passing null and runs exit.
 */
using System.Collections;
using UnityEngine;
using UltEvents;

public sealed class TemporaryCameraSwitcher : MonoBehaviour {
    [SerializeField] Transform target = null;
    [SerializeField] float targetDuration = 0f;
    [SerializeField] float watchDuration = 0f;
    [SerializeField] float untargetDuration = 0f;
    [SerializeField] UltEvent enter = null;
    [SerializeField] UltEvent exit = null;

    public void SwitchCamera() {
        StartCoroutine(SwitchingCamera());
    }

    IEnumerator SwitchingCamera() {
        enter.Invoke();
        PlayerInfo.SwitchCameras(target, targetDuration);

        // Covers the move plus the viewing time: targetDuration 1 and watchDuration 3 switch back
        // after 4 seconds.
        yield return new WaitForSeconds(targetDuration + watchDuration);

        PlayerInfo.SwitchCameras(null, untargetDuration);
        exit.Invoke();
    }
}
