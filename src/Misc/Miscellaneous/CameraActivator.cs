/*
 * Switches two groups of objects depending on whether a camera trigger with the matching
 * useCameraView overlaps it. While something is inside, activeInside objects are on and
 * activeOutside objects are off; otherwise this is reversed. Overlaps are counted, so only the
 * first Enter and the last Exit switch anything. Enter and Exit come from this object's own
 * triggers or from a CameraActivatorProxy. The component registers with PlayerInfo while enabled,
 * and Ignore(view) locks in the inside state and destroys the object.
 */
using UnityEngine;

public sealed class CameraActivator : MonoBehaviour {
    [SerializeField]
    private GameObject[] activeInside, activeOutside;
    [SerializeField]
    private uint useCameraView;
    [SerializeField]
    private GameObject[] colliders;

    /// <summary>
    /// Number of matching camera triggers currently overlapping; reset to 0 on every enable.
    /// </summary>
    private uint count;
    /// <summary>
    /// Set by Ignore so the OnDisable run by DestroyImmediate does not revert to the outside state.
    /// </summary>
    private bool ignored;

    public void Ignore(uint isCameraView) {
        if(useCameraView == isCameraView)
            Ignore();
    }

    private void Ignore() {
        ignored = true;
        foreach(var m in activeInside)
            if(m && !m.activeSelf)
                m.SetActive(true);
        foreach(var m in activeOutside) {
            if(m && m.activeSelf)
                m.SetActive(false);
        }
        // DestroyImmediate runs OnDisable at once, which unregisters from PlayerInfo and sees
        // ignored set.
        DestroyImmediate(gameObject);
    }

    private void OnEnable() {
        PlayerInfo.AddCameraActivator(this);
        count = 0;
    }

    private void OnDisable() {
        PlayerInfo.RemoveCameraActivator(this);
        if(ignored)
            return;
        // Disabling without Ignore restores the outside state.
        Activate(false);
    }

    private void Start() {
        Utilities.SetLayer(gameObject, "CameraTriggerable", true);
    }

    private void Activate(bool inside) {
        // Null entries are skipped, and only objects whose state differs are touched.
        foreach(var m in activeInside)
            if(m && m.activeSelf != inside)
                m.SetActive(inside);
        foreach(var m in activeOutside)
            if(m && m.activeSelf == inside)
                m.SetActive(!inside);
    }

    public void Enter(uint isCameraView) {
        if(useCameraView != isCameraView)
            return;
        // Two triggers entering move count 0→1, which activates, then 1→2, which does nothing;
        // exiting moves it 2→1, nothing, then 1→0, which deactivates.
        if(count++ == 0)
            Activate(true);
    }

    public void Exit(uint isCameraView) {
        if(useCameraView != isCameraView)
            return;
        if(--count == 0)
            Activate(false);
    }

    /// <summary>
    /// Drops every overlap at once, reverting only if something was inside.
    /// </summary>
    public void ExitAll() {
        if(count == 0)
            return;
        count = 0;
        Activate(false);
    }

    private void OnTriggerEnter(Collider col) {
        // Searching parents lets a collider on a child of a CameraTrigger count.
        var camTrigger = col.GetComponentInParent<CameraTrigger>();
        if(camTrigger)
            Enter(camTrigger.isCameraView);
    }

    private void OnTriggerExit(Collider col) {
        var camTrigger = col.GetComponentInParent<CameraTrigger>();
        if(camTrigger)
            Exit(camTrigger.isCameraView);
    }
}
