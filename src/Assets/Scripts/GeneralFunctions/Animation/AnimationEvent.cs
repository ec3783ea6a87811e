/// <summary>Calls events on animation.</summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.Animator))]
[UnityEngine.DisallowMultipleComponent]
public sealed class AnimationEvent : UnityEngine.MonoBehaviour {
    #region Fields
    #pragma warning disable CS0649
    /// <summary>
    /// Events are chosen by position, so clips pass an index. Reordering this array changes which
    /// event each clip fires.
    /// </summary>
    [UnityEngine.SerializeField] private UltEvents.UltEvent[] events;
    #pragma warning restore CS0649
    #endregion

    #region Methods
    /// <summary>Invokes event at given index.</summary>
    public void InvokeIndex(int index) {
        // Out-of-range indices, including negative ones, are ignored instead of throwing.
        if (index >= 0 && index < events.Length)
            events[index].Invoke();
    }
    #endregion
}
