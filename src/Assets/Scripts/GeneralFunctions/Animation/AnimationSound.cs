/// <summary>Plays sounds from animation events.</summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.Animator))]
[UnityEngine.DisallowMultipleComponent]
public sealed class AnimationSound : UnityEngine.MonoBehaviour {
    #region Fields
    #pragma warning disable CS0649
    /// <summary>
    /// Sources are addressed by array position from animation events.
    /// </summary>
    [UnityEngine.SerializeField] private UnityEngine.AudioSource[] sources;
    #pragma warning restore CS0649
    #endregion

    #region Methods
    /// <summary>Plays the sound at given index.</summary>
    public void PlayIndex(int index) {
        // Indices at or past the end are skipped silently, so a clip may name more sources than
        // are assigned.
        if (sources.Length <= index)
            return;
        sources[index].Play();
    }
    /// <summary>
    /// Stops the source at the index, with the same upper-bound skip as PlayIndex.
    /// </summary>
    public void StopIndex(int index) {
        if (sources.Length <= index)
            return;
        sources[index].Stop();
    }
    #endregion
}
