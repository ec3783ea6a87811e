using UnityEngine;

public sealed class CanvasGroupWaver : Waver
{
    [SerializeField] private CanvasGroup canvasGroup = null;
    private float defaultAlpha;
    [Range(0, 1)]
    [SerializeField] private float alpha = 0;

    /// <summary>
    /// Missing component is initialised here
    /// </summary>
    private void Awake()
    {
        if(!canvasGroup)
            canvasGroup = GetComponent<CanvasGroup>();

        // The alpha read here is the factor-0 end of the fade; factor 1 gives the serialized
        // alpha.
        defaultAlpha = canvasGroup.alpha;
    }

    /// <summary>
    /// Change the value to between default value to the setted amount
    /// </summary>
    protected sealed override void SetFactor(float factor)
    {
        canvasGroup.alpha = Mathf.Lerp(defaultAlpha, alpha, factor);
    }
}
