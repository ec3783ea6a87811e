/*
 * Invokes one of two events depending on whether the scene named sceneName is currently loaded.
 */
using UnityEngine;
using UltEvents;
using UnityEngine.SceneManagement;

public sealed class CheckSceneLoaded : MonoBehaviour {
    [SerializeField]
    private string sceneName;
    [SerializeField]
    private UltEvent onSceneLoaded, onNotSceneLoaded;

    public void Invoke() {
        // An unknown name gives an invalid Scene whose isLoaded is false, so onNotSceneLoaded
        // runs.
        var scene = SceneManager.GetSceneByName(sceneName);
        (scene.isLoaded ? onSceneLoaded : onNotSceneLoaded).Invoke();
    }
}
