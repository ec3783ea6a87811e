/// <summary>
/// Fades its AudioSource to silence. FadeOut stores a duration and sets a flag, and each Update
/// lowers the volume by deltaTime/time until it reaches zero. For example, from volume 1 with time
/// 2 it drops about 0.5 per second.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.AudioSource))]
public sealed class AudioFadeOut : UnityEngine.MonoBehaviour {
    #region Fields
    private UnityEngine.AudioSource toFade;
    private float time;
    private bool working;
    #endregion

    #region Methods
    private void Awake() {
        toFade = gameObject.GetComponent<UnityEngine.AudioSource>();
    }
    private void Update() {
        if (working)
            Fade();
    }
    public void FadeOut(float time) {
        this.time = time;
        working = true;
    }
    /// <summary>Lowers the volume from this.volume to 0 in this.time seconds.</summary>
    private void Fade() {
        if (toFade.volume > 0f)
            toFade.volume -= UnityEngine.Time.deltaTime / time;
        else
            working = false;
    }
    #endregion
}
