/*
 * Invokes an UltEvent once, from Awake, when the object first becomes active.
 */
using UltEvents;
using UnityEngine;

public sealed class AwakeEvent : MonoBehaviour {
    [SerializeField]
    private UltEvent onAwake;

    private void Awake() {
        onAwake.Invoke();
    }
}
