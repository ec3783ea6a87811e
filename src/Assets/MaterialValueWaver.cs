using UnityEngine;

public sealed class MaterialValueWaver : MaterialWaver
{
	[SerializeField] private float value = 0;
	private float defaultValue;

	/// <summary>
	/// Get the value of the initial material value if the shader has the property
	/// </summary>
	protected sealed override void SetDefaultValue()
	{
		// If the shader lacks the property, defaultValue stays 0 and the lerp then starts from 0.
		if(renderMaterial.HasProperty(parameterID))
			defaultValue = renderMaterial.GetFloat(parameterID);
	}
	
    /// <summary>
    /// Change the value to between default value to the setted value
    /// </summary>
	protected sealed override void SetFactor(float factor)
	{
		renderMaterial.SetFloat(parameterID, Mathf.Lerp(defaultValue, value, factor));
	}
}
