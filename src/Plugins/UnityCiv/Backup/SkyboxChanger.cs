/*
 * Drives a two-slot blended skybox material and this Light through a cycle of LightSettings
 * entries. Each entry holds a light color, intensity, shadow strength, rotation and six cube-face
 * textures. SetTime maps a time onto a pair of neighbouring entries. SetSkybox loads their
 * textures into the material's first and second slots, then sets blend and the light values from
 * the fractional ratio. A slot's textures are reassigned only when its index changes.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public sealed class SkyboxChanger : MonoBehaviour {
    [SerializeField] LightSettings[] settings;
    float ratio;

    /// <summary>
    /// Awake loads entry 0 into both slots but leaves these at 255, so the first SetSkybox call
    /// with any index below 255 reloads both slots.
    /// </summary>
    byte skybox1 = 255;
    byte skybox2 = 255;

    new Light light;

    /// <summary>
    /// IDs for the first texture slot. properties2 addresses the second, and ShaderID.blend is set
    /// alongside them.
    /// </summary>
    static ShaderProperties properties1 = new ShaderProperties() {
        front = Shader.PropertyToID("_Front1"),
        back = Shader.PropertyToID("_Back1"),
        left = Shader.PropertyToID("_Left1"),
        right = Shader.PropertyToID("_Right1"),
        up = Shader.PropertyToID("_Up1"),
        down = Shader.PropertyToID("_Down1")
    };

    static ShaderProperties properties2 = new ShaderProperties() {
        front = Shader.PropertyToID("_Front2"),
        back = Shader.PropertyToID("_Back2"),
        left = Shader.PropertyToID("_Left2"),
        right = Shader.PropertyToID("_Right2"),
        up = Shader.PropertyToID("_Up2"),
        down = Shader.PropertyToID("_Down2"),
    };

    void Awake() {
        light = GetComponent<Light>();

        // Both slots start with entry 0 and blend 0, so sky and light match entry 0 before any
        // SetTime. settings needs at least one entry.
        properties1.Apply(ref settings[0].skyboxTextures);
        properties2.Apply(ref settings[0].skyboxTextures);
        RenderSettings.skybox.SetFloat(ShaderID.blend, 0);

        light.color = settings[0].color;
        light.shadowStrength = settings[0].shadowStrength;
        light.intensity = settings[0].intensity;
        light.transform.rotation = settings[0].rotation;
    }

    /// <summary>
    /// index1 and index2 must be valid settings indices. A ratio of 0 shows entry index1, and 1
    /// shows index2.
    /// </summary>
    public void SetSkybox(byte index1, byte index2, float ratio) {
        if (index1 != skybox1) {
            skybox1 = index1;
            properties1.Apply(ref settings[index1].skyboxTextures);
        }

        if (index2 != skybox2) {
            skybox2 = index2;
            properties2.Apply(ref settings[index2].skyboxTextures);
        }

        RenderSettings.skybox.SetFloat(ShaderID.blend, ratio);

        light.color = Color.Lerp(settings[index1].color, settings[index2].color, ratio);
        light.shadowStrength = Mathf.Lerp(settings[index1].shadowStrength, settings[index2].shadowStrength, ratio);
        light.intensity = Mathf.Lerp(settings[index1].intensity, settings[index2].intensity, ratio);
        light.transform.rotation = Quaternion.Lerp(settings[index1].rotation, settings[index2].rotation, ratio);
    }

    public void SetTime(float time) {
        // Only the fractional part is kept, so times 1.25 and 0.25 give the same result.
        time %= 1;

        // Scaling by the entry count makes the integer part the entry index and the fraction the
        // blend. With 4 entries, time 0.6 becomes 2.4, blending entry 2 toward entry 3 at 0.4.
        time *= settings.Length;

        byte indexA = (byte)time;
        byte indexB = (byte)(indexA + 1);

        // The last entry blends back into entry 0 to close the cycle. With 4 entries, time 0.9
        // gives 3.6, so entries 3 and 0 blend at 0.6.
        if (indexB == settings.Length) indexB = 0;

        SetSkybox(indexA, indexB, time % 1);
    }

    struct ShaderProperties {
        public int front;
        public int back;
        public int left;
        public int right;
        public int up;
        public int down;

        /// <summary>
        /// The six textures are passed by ref and only read from it.
        /// </summary>
        public void Apply(ref TextureSet textures) {
            RenderSettings.skybox.SetTexture(front, textures.front);
            RenderSettings.skybox.SetTexture(back, textures.back);
            RenderSettings.skybox.SetTexture(left, textures.left);
            RenderSettings.skybox.SetTexture(right, textures.right);
            RenderSettings.skybox.SetTexture(up, textures.up);
            RenderSettings.skybox.SetTexture(down, textures.down);
        }
    }

    [System.Serializable]
    struct LightSettings {
        public Color color;
        public float intensity;
        public float shadowStrength;
        public Quaternion rotation;
        public TextureSet skyboxTextures;
    }

    [System.Serializable]
    struct TextureSet {
        public Texture front;
        public Texture back;
        public Texture left;
        public Texture right;
        public Texture up;
        public Texture down;
    }
}
