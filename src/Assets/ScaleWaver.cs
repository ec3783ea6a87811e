using UnityEngine;

public sealed class ScaleWaver : Waver
{
    [SerializeField] private float scaleFactor;
    private Vector3 startScale;

    private Transform _myTransform;

    /// <summary>
    /// Cache this object's transform and save the original scale
    /// </summary>
    private void Awake()
    {
        _myTransform = transform;
        startScale = _myTransform.localScale;
    }

    /// <summary>
    /// Scale the object with the given scaling factor
    /// </summary>
    protected sealed override void SetFactor(float factor)
    {
        // Blends the multiplier from 1 to scaleFactor, e.g. scaleFactor 3 at factor 0.5 gives
        // twice the start scale.
        _myTransform.localScale = startScale * (1 - factor + scaleFactor * factor);
    }
}
