/*
 * Builds a box tower under each ChildCounter child. The box prefab is instantiated, its children
 * are moved under the counter, and the empty wrapper is destroyed. While unsolved, the tower's
 * EssenceObjects start the timer when any of them no longer holds its default essence. Solve and
 * ApplySolved switch them to the solved essence and material and stop further applying. ResetTower
 * rebuilds every tower and grows it in from zero height.
 */
using System.Collections;
using UnityEngine;
using UltEvents;

public sealed class Kistenturm : MonoBehaviour {
    [SerializeField] private GameObject box;
    [SerializeField] private Essence essence;
    [SerializeField] private Timer timer;
    [SerializeField] private float scaleDuration = 0.5f;
    [SerializeField] private UltEvent loadSolved;

    private bool initialized, solved;

    [SerializeField] private Essence solvedEssence;
    [SerializeField] private Material solvedMaterial;

    private void Start() {
        initialized = true;

        foreach (var childCounter in GetComponentsInChildren<ChildCounter>()) {
            var removable = Instantiate(box, childCounter.transform);
            int count = removable.transform.childCount;
            for (int i = 0; i < count; i++) {
                // Always takes GetChild(0), because reparenting removes the first child and shifts
                // the rest down; count is read before the loop for this reason.
                removable.transform.GetChild(0).transform.parent = childCounter.transform;
            }
            Destroy(removable.gameObject);
        }
        // LoadSolved may run before Start, when no towers exist yet, so the solved state is
        // applied here instead.
        if (solved) {
            ApplySolved();
        }
        else StartCoroutine(DelayedEssenceAction());
    }

    /// <summary>
    /// Hooked into each EssenceObject's applyEvent; one non-default essence is enough to start the
    /// timer.
    /// </summary>
    private void StartTimer() {
        foreach (var essenceObject in GetComponentsInChildren<EssenceObject>()) {
            if (!essenceObject.isDefault) {
                timer.StartTimer();
                return;
            }
        }
    }

    /// <summary>
    /// Unlike ApplySolved, keeps every existing box and also stops the timer.
    /// </summary>
    public void Solve() {
        foreach (var essenceObject in GetComponentsInChildren<EssenceObject>()) {
            essenceObject.applyEvent -= StartTimer;
            essenceObject.ChangeDefaultEssence(solvedEssence);
            essenceObject.renderers[0].sharedMaterial = solvedMaterial;
            essenceObject.isApplyable = false;
        }
        timer.StopTimer();
    }

    public void LoadSolved() {
        solved = true;
        if (!initialized) return;
        ApplySolved();
    }

    public void ApplySolved() {
        GetComponent<MultiChildCounter>().solved = true;

        foreach (var childCounter in GetComponentsInChildren<ChildCounter>()) {
            // Keeps the first requiredChildCount + 1 children and destroys the rest; with
            // requiredChildCount 3 and 6 children, indices 4 and 5 go. Destroy is deferred to
            // frame end, so indices stay stable during the loop.
            for (uint i = childCounter.requiredChildCount + 1; i < childCounter.transform.childCount; i++) {
                Destroy(childCounter.transform.GetChild((int)i).gameObject);
            }
        }
        loadSolved.Invoke();

        foreach (var essenceObject in GetComponentsInChildren<EssenceObject>()) {
            essenceObject.applyEvent -= StartTimer;
            essenceObject.ChangeDefaultEssence(solvedEssence);
            essenceObject.renderers[0].sharedMaterial = solvedMaterial;
            essenceObject.isApplyable = false;
        }
    }

    public void ResetTower() {
        foreach (var childCounter in GetComponentsInChildren<ChildCounter>()) {
            // Destroy is deferred to the end of the frame, so this loop still visits every old
            // child before the new boxes are added.
            foreach (Transform child in childCounter.transform) {
                Destroy(child.gameObject);
            }
            var tower = Instantiate(box, childCounter.transform);
            int count = tower.transform.childCount;
            for (int i = 0; i < count; i++) {
                tower.transform.GetChild(0).transform.parent = childCounter.transform;
            }
            Destroy(tower.gameObject);
            StartCoroutine(ScalingTower(childCounter.transform));
        }
        StartCoroutine(DelayedEssenceAction());
    }

    /// <summary>
    /// Waits one Utilities.yieldFixedUpdate before subscribing StartTimer to every EssenceObject in
    /// the towers.
    /// </summary>
    private IEnumerator DelayedEssenceAction() {
        yield return Utilities.yieldFixedUpdate;
        foreach (var essenceObject in GetComponentsInChildren<EssenceObject>()) {
            essenceObject.applyEvent += StartTimer;
        }
    }

    /// <summary>
    /// Grows the tower's y scale linearly from 0 to 1 over scaleDuration in fixed time, with its
    /// rigidbodies kinematic meanwhile; with scaleDuration 0.5, scale is 0.5 after 0.25 s.
    /// </summary>
    private IEnumerator ScalingTower(Transform tower) {
        foreach (var jenga in tower.GetComponentsInChildren<Rigidbody>()) {
            jenga.isKinematic = true;
        }
        foreach (var o in tower.GetComponentsInChildren<ObjectShine>()) {
            o.Shine();
        }

        float startTime = Time.fixedTime;
        while (Time.fixedTime < startTime + scaleDuration) {
            tower.localScale = new Vector3(1, (Time.fixedTime - startTime) / scaleDuration, 1);
            yield return Utilities.yieldFixedUpdate;
        }
        foreach (var jenga in tower.GetComponentsInChildren<Rigidbody>()) {
            jenga.isKinematic = false;
        }

        // The loop ends before the scale reaches exactly 1, so full scale is set here.
        tower.localScale = Vector3.one;
    }
}
