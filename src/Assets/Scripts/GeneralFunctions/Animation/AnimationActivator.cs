/// <summary>Activates and deactivates objects on animation.</summary>
[UnityEngine.DisallowMultipleComponent]
public sealed class AnimationActivator : UnityEngine.MonoBehaviour {
    #region Fields
    [UnityEngine.SerializeField] private UnityEngine.GameObject[] objects;
    #endregion

    #region Methods
    /// Activates an object depending on it's index
    public void ActivateIndex(int index) {
        // The index must lie within objects as set in the inspector; other values throw.
        objects[index].SetActive(true);
    }
    /// Disables an object depending on it's index
    public void DeactivateIndex(int index) {
        objects[index].SetActive(false);
    }
    #endregion
}
