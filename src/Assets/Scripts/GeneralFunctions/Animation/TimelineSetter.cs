/// <summary>
/// When a collider whose parent chain holds a Player accepted by PlayerInfo.IsPlayer enters the
/// trigger, this assigns the configured asset to the director without calling Play.
/// </summary>
public sealed class TimelineSetter : UnityEngine.MonoBehaviour {
    #region Fields
    #pragma warning disable CS0649
    [UnityEngine.SerializeField] private UnityEngine.Playables.PlayableDirector playable;
    [UnityEngine.SerializeField] private UnityEngine.Playables.PlayableAsset asset;
    #pragma warning restore CS0649
    #endregion

    #region Methods
    private void OnTriggerEnter(UnityEngine.Collider col) {
        if (!PlayerInfo.IsPlayer(col.GetComponentInParent<Player>()))
            return;
        playable.playableAsset = asset;
    }
    #endregion
}
