/*
 * Exposes Invoke so other code can run the configured UltEvent, presumably when a scene loads.
 */
using UltEvents;
using UnityEngine;

public sealed class SceneLoadEvent : MonoBehaviour {
    [SerializeField]
    private UltEvent onSceneLoaded;

    public void Invoke() {
        onSceneLoaded.Invoke();
    }
}
