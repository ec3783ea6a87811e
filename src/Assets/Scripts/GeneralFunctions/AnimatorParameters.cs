/// <summary>
/// Thin wrappers that write a named bool or integer parameter on the assigned Animator. anim must
/// be set before either is called.
/// </summary>
public sealed class AnimatorParameters : UnityEngine.MonoBehaviour { 
    #region Fields
    public UnityEngine.Animator anim;
    #endregion

    #region Methods
    //These functions can be called from animations
    public void animBool(string parameterName, bool value) {
        anim.SetBool(parameterName, value);
    }
    public void animInt(string parameterName, int value) {
        anim.SetInteger(parameterName, value);
    }
    #endregion
}
