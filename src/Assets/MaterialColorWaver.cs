using UnityEngine;

public sealed class MaterialColorWaver : MaterialWaver
{
    [SerializeField] private Color color;
    private Color defaultColor;

    /// <summary>
    /// Get the color of the initial material value
    /// </summary>
    protected sealed override void SetDefaultValue()
    {
        // Called from MaterialWaver.Awake after renderMaterial and parameterID are set, so both
        // are ready here.
        defaultColor = renderMaterial.GetColor(parameterID);
    }

    /// <summary>
    /// Change the color to between default colour and changed colour
    /// </summary>
    protected sealed override void SetFactor(float factor)
    {
        renderMaterial.SetColor(parameterID, Color.Lerp(defaultColor, color, factor));
    }
}
