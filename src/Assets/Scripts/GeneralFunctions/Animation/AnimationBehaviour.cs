/// <summary>Enables and disables Behaviours on animation.</summary>
[UnityEngine.DisallowMultipleComponent]
public sealed class AnimationBehaviour : UnityEngine.MonoBehaviour {
    #region Fields
    #pragma warning disable CS0649
    [UnityEngine.SerializeField] private UnityEngine.Behaviour[] behaviours;
    #pragma warning restore CS0649
    #endregion

    #region Methods
    /// <summary>Enables a Behaviour on animation.</summary>
    public void EnableIndex(int index) {
        // The index must lie within behaviours as set in the inspector; other values throw and
        // nothing changes.
        behaviours[index].enabled = true;
    }

    /// <summary>Disables a Behaviour on animation.</summary>
    public void DisableIndex(int index) {
        behaviours[index].enabled = false;
    }
    #endregion
}
