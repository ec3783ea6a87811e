/*
 * Sets a material's four light shader floats, or its four region light floats, together: 1 to
 * focus and 0 to unfocus, or any given value.
 */
using UnityEngine;

public sealed class MaterialFocuser
{
    /// <summary>
    /// Holds four shader property IDs so Apply can set them without looking up names each time.
    /// </summary>
    public struct FocusProperties
    {
        public int light;
        public int light2;
        public int light3;
        public int light4;

        public void Apply(Material material, float value)
        {
            material.SetFloat(light, value);
            material.SetFloat(light2, value);
            material.SetFloat(light3, value);
            material.SetFloat(light4, value);
        }

        /// <summary>
        /// Sets one property by index: 0 picks light4, 1 to 3 pick light to light3, and any other
        /// index does nothing.
        /// </summary>
        public void Apply(Material material, int index, float value)
        {
            int _prop;
            switch (index)
            {
                case 0: _prop = light4; break;
                case 1: _prop = light; break;
                case 2: _prop = light2; break;
                case 3: _prop = light3; break;
                default: return;
            }
            material.SetFloat(_prop, value);
        }
    }

    /// <summary>
    /// Static and shared by every instance; the IDs are resolved once through Shader.PropertyToID.
    /// </summary>
    public static FocusProperties focusProperties = new FocusProperties() {
        light     = Shader.PropertyToID("_Light"),
        light2    = Shader.PropertyToID("_Light2"),
        light3    = Shader.PropertyToID("_Light3"),
        light4    = Shader.PropertyToID("_Light4")
    };

    public static FocusProperties regionFocusProperties = new FocusProperties() {
        light   = Shader.PropertyToID("_RegionLight"),
        light2  = Shader.PropertyToID("_RegionLight2"),
        light3  = Shader.PropertyToID("_RegionLight3"),
        light4  = Shader.PropertyToID("_RegionLight4")
    };

    private Material material;

    public MaterialFocuser(Material material) {
        this.material = material;
    }

    /// <summary>
    /// Taking the struct by ref lets the static set be used directly instead of a copy.
    /// </summary>
    private void Focus(ref FocusProperties properties, float value) {
        properties.Apply(material, value);
    }

    public void Focus(float value) {
        Focus(ref focusProperties, value);
    }

    public void FocusRegion(float value) {
        Focus(ref regionFocusProperties, value);
    }

    public void Focus() {
        Focus(ref focusProperties, 1);
    }

    public void FocusRegion() {
        Focus(ref regionFocusProperties, 1);
    }

    public void Unfocus() {
        Focus(ref focusProperties, 0);
    }

    public void UnfocusRegion() {
        Focus(ref regionFocusProperties, 0);
    }
}
