using UltEvents;
using UnityEngine;

// Solved once every ChildCounter below holds no more than its required count of children.
public sealed class MultiChildCounter : MonoBehaviour {
    [SerializeField] private UltEvent onSolved;

    public bool solved;

    private ChildCounter[] counters;

    private void Start() {
        counters = GetComponentsInChildren<ChildCounter>();
    }

    private void Update() {
        if (solved) return;
        foreach (var counter in counters) {
            if (counter.transform.childCount > counter.requiredChildCount) return;
        }
        solved = true;
        onSolved.Invoke();
    }
}
