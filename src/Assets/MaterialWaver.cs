/*
 * Base for wavers that drive one shader property on one of this renderer's materials. Awake looks
 * up the material and the property ID before subclasses read their default value.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public abstract class MaterialWaver : Waver
{
    [SerializeField] private uint material;
    [SerializeField] private string parameter;

    protected int parameterID;
    protected Material renderMaterial;
	
    /// <summary>
    /// Used by colour and value waver
    /// </summary>
    protected abstract void SetDefaultValue();
	
	protected void Awake()
	{
		// The serialized index must be below the renderer's material count.
		renderMaterial = GetComponent<Renderer>().materials[(int) material];
	    parameterID = Shader.PropertyToID(parameter);
		SetDefaultValue();
	}
}
