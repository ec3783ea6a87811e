/// <summary>
/// Sets the "open" bool on its animators and blocks the player through PlayerInfo.blocked for timer
/// seconds. Update counts the remaining time down and clears the block when it runs out.
/// </summary>
public sealed class TriggerAnimation : UnityEngine.MonoBehaviour {
    #region Fields
    #pragma warning disable CS0649
    [UnityEngine.SerializeField] private UnityEngine.Animator[] animators;
    [UnityEngine.SerializeField] private float timer;
    #pragma warning restore CS0649
    private float time;
    #endregion

    #region Methods
    private void Awake() {
        // An empty list falls back to every Animator on this object.
        if (animators.Length == 0)
            animators = GetComponents<UnityEngine.Animator>();
    }
    private void Update() {
        if (time <= 0f)
            return;
        time -= UnityEngine.Time.deltaTime;
        if (time <= 0f)
            PlayerInfo.blocked = false;
    }
    public void PlayAnim() {
        foreach (UnityEngine.Animator anim in animators)
            anim.SetBool("open", true);
        time = timer;
        PlayerInfo.blocked = true;
    }
    public void EndAnim() {
        foreach (UnityEngine.Animator anim in animators)
            anim.SetBool("open", false);
    }
    #endregion
}
