/*
 * Blends the scene skybox and this Light between the light's authored values and specialLight by a
 * ratio from 0 (default) to 1 (special). Awake captures the defaults and the starting ratio.
 * Update then moves ratio toward the side chosen by SetSpecial at 1/blendDuration per second,
 * refreshing only while it moves. FinishChange jumps straight to the target.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Light))]
public sealed class SkyboxChange : MonoBehaviour {
    [SerializeField] float blendDuration = 1;
    [SerializeField] bool changeSkybox = true;
    [SerializeField] bool isSpecial;

    new Light light;
    /// <summary>
    /// Filled from the Light in Awake, so later edits to the light do not become part of the
    /// default.
    /// </summary>
    LightSettings defaultLight;
    [SerializeField] LightSettings specialLight;
    float ratio;

    void Awake() {
        light = GetComponent<Light>();

        ratio = isSpecial ? 1 : 0;

        defaultLight.color = light.color;
        defaultLight.intensity = light.intensity;
        defaultLight.shadowStrength = light.shadowStrength;
        defaultLight.rotation = light.transform.rotation;
    }

    /// <summary>
    /// Applies the starting ratio once, so a component that starts as special shows the special
    /// look from the first frame.
    /// </summary>
    void Start() => RefreshSkybox();
    void RefreshSkybox() {
        if (changeSkybox) 
            RenderSettings.skybox.SetFloat(ShaderID.blend, ratio);

        light.color = Color.Lerp(defaultLight.color, specialLight.color, ratio);
        light.shadowStrength = Mathf.Lerp(defaultLight.shadowStrength, specialLight.shadowStrength, ratio);
        light.intensity = Mathf.Lerp(defaultLight.intensity, specialLight.intensity, ratio);
        // Quaternion.Lerp normalizes its result, so the rotation stays valid between the two
        // orientations.
        light.transform.rotation = Quaternion.Lerp(defaultLight.rotation, specialLight.rotation, ratio);
    }

    void Update() {
        if (isSpecial) {
            if(ratio < 1) {
                // With blendDuration 2 and a 0.5 s frame, ratio grows by 0.25. A blendDuration of
                // 0 makes the step infinite, so the clamp below completes the change in one frame.
                ratio += Time.deltaTime / blendDuration;

                if(ratio >= 1) {
                    ratio = 1;
                }

                RefreshSkybox();
            }
        }
        else {
            if(ratio > 0) {
                ratio -= Time.deltaTime / blendDuration;

                if(ratio <= 0) {
                    ratio = 0;
                }

                RefreshSkybox();
            }
        }
    }

    public void SetSpecial(bool special) {
        isSpecial = special;
    }

    public void FinishChange() {
        ratio = isSpecial ? 1 : 0;
        RefreshSkybox();
    }

    [System.Serializable]
    struct LightSettings {
        public Color color;
        public float intensity;
        public float shadowStrength;
        public Quaternion rotation;
    }
}
