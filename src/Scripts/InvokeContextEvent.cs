/*
 * Invokes onActive or onInactive depending on whether the saved activation set contains index.
 */
using UltEvents;
using UnityEngine;

public sealed class InvokeContextEvent : MonoBehaviour {
    [SerializeField] private ActivationIndex index;
    [SerializeField] private UltEvent onActive;
    [SerializeField] private UltEvent onInactive;

    public void Invoke() {
        (Savegame.self.activated.Contains(index) ? onActive : onInactive).Invoke();
    }
}
