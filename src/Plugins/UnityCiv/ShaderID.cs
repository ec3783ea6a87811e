/*
 * Caches integer IDs for shader property names, so materials can be set by ID instead of by string
 * name. PropertyToID returns the same ID for a name for the whole run, so caching it once is
 * valid. Two RegionSpecific sets hold the same fields: noRegion uses the plain names and inRegion
 * the Region-prefixed ones. Callers can therefore pick a set and write the same field either way.
 * A static constructor also fills regions with numbered region IDs.
 */
using UnityEngine;

public static class ShaderID {
    /// <summary>
    /// Region settings that sit outside the two RegionSpecific sets, so no plain and prefixed pair
    /// exists for them.
    /// </summary>
    public static int regionCount = Shader.PropertyToID("_RegionCount");
    public static int regionBorderSize = Shader.PropertyToID("_RegionBorderSize");
    public static int regionBorderColor = Shader.PropertyToID("_RegionBorderColor");

    /// <summary>
    /// Four more IDs, separate from the secondTex, thirdTex and fourthTex fields inside
    /// RegionSpecific, which resolve to different names.
    /// </summary>
    public static int mainTexId = Shader.PropertyToID("_MainTexId");
    public static int secondTexId = Shader.PropertyToID("_SecondTexId");
    public static int thirdTexId = Shader.PropertyToID("_ThirdTexId");
    public static int fourthTexId = Shader.PropertyToID("_FourthTexId");

    /// <summary>
    /// Plain names, as the shader spells each property without the region prefix.
    /// </summary>
    public static RegionSpecific noRegion = new RegionSpecific() {
        emission = Shader.PropertyToID("_Emission"),
        contrast = Shader.PropertyToID("_Contrast"),
        cutoff = Shader.PropertyToID("_Cutoff"),
        scrollSpeedX = Shader.PropertyToID("_ScrollSpeedX"),
        scrollSpeedY = Shader.PropertyToID("_ScrollSpeedY"),
        scale = Shader.PropertyToID("_Scale"),
        saturation = Shader.PropertyToID("_Saturation"),
        hue = Shader.PropertyToID("_Hue"),
        shiftMap = Shader.PropertyToID("_ShiftMap"),
        tint = Shader.PropertyToID("_Tint"),
        mainTex = Shader.PropertyToID("_MainTex"),
        diffuse = Shader.PropertyToID("_Diffuse"),
        highlightMap = Shader.PropertyToID("_HighlightMap"),
        highlightBrightness = Shader.PropertyToID("_HighlightBrightness"),
        shadowMap = Shader.PropertyToID("_ShadowMap"),
        shadowBrightness = Shader.PropertyToID("_ShadowBrightness"),
        distortionScale = Shader.PropertyToID("_DistortionScale"),
        distortionOffset = Shader.PropertyToID("_DistortionOffset"),
        distortionSpeed = Shader.PropertyToID("_DistortionSpeed"),
        secondTex = Shader.PropertyToID("_SecondTex"),
        tint2 = Shader.PropertyToID("_Tint2"),
        scale2 = Shader.PropertyToID("_Scale2"),
        thirdTex = Shader.PropertyToID("_ThirdTex"),
        tint3 = Shader.PropertyToID("_Tint3"),
        scale3 = Shader.PropertyToID("_Scale3"),
        fourthTex = Shader.PropertyToID("_FourthTex"),
        tint4 = Shader.PropertyToID("_Tint4"),
        scale4 = Shader.PropertyToID("_Scale4"),
        splatMap = Shader.PropertyToID("_SplatMap"),
        mergeBrightness = Shader.PropertyToID("_MergeBrightness"),
        noiseScale = Shader.PropertyToID("_NoiseScale"),
        noiseSpeed = Shader.PropertyToID("_NoiseSpeed"),
        x = Shader.PropertyToID("_X"),
        y = Shader.PropertyToID("_Y"),
        index = Shader.PropertyToID("_Index"),
        start = Shader.PropertyToID("_Start"),
        end = Shader.PropertyToID("_End"),
        startTime = Shader.PropertyToID("_StartTime"),
        loopTime = Shader.PropertyToID("_LoopTime"),
    };

    /// <summary>
    /// Same fields as noRegion, each name prefixed with Region. Writing inRegion.tint instead of
    /// noRegion.tint targets _RegionTint rather than _Tint.
    /// </summary>
    public static RegionSpecific inRegion = new RegionSpecific() {
        emission = Shader.PropertyToID("_RegionEmission"),
        contrast = Shader.PropertyToID("_RegionContrast"),
        cutoff = Shader.PropertyToID("_RegionCutoff"),
        scrollSpeedX = Shader.PropertyToID("_RegionScrollSpeedX"),
        scrollSpeedY = Shader.PropertyToID("_RegionScrollSpeedY"),
        scale = Shader.PropertyToID("_RegionScale"),
        saturation = Shader.PropertyToID("_RegionSaturation"),
        hue = Shader.PropertyToID("_RegionHue"),
        shiftMap = Shader.PropertyToID("_RegionShiftMap"),
        tint = Shader.PropertyToID("_RegionTint"),
        mainTex = Shader.PropertyToID("_RegionMainTex"),
        diffuse = Shader.PropertyToID("_RegionDiffuse"),
        highlightMap = Shader.PropertyToID("_RegionHighlightMap"),
        highlightBrightness = Shader.PropertyToID("_RegionHighlightBrightness"),
        shadowMap = Shader.PropertyToID("_RegionShadowMap"),
        shadowBrightness = Shader.PropertyToID("_RegionShadowBrightness"),
        distortionScale = Shader.PropertyToID("_RegionDistortionScale"),
        distortionOffset = Shader.PropertyToID("_RegionDistortionOffset"),
        distortionSpeed = Shader.PropertyToID("_RegionDistortionSpeed"),
        secondTex = Shader.PropertyToID("_RegionSecondTex"),
        tint2 = Shader.PropertyToID("_RegionTint2"),
        scale2 = Shader.PropertyToID("_RegionScale2"),
        thirdTex = Shader.PropertyToID("_RegionThirdTex"),
        tint3 = Shader.PropertyToID("_RegionTint3"),
        scale3 = Shader.PropertyToID("_RegionScale3"),
        fourthTex = Shader.PropertyToID("_RegionFourthTex"),
        tint4 = Shader.PropertyToID("_RegionTint4"),
        scale4 = Shader.PropertyToID("_RegionScale4"),
        splatMap = Shader.PropertyToID("_RegionSplatMap"),
        mergeBrightness = Shader.PropertyToID("_RegionMergeBrightness"),
        noiseScale = Shader.PropertyToID("_RegionNoiseScale"),
        noiseSpeed = Shader.PropertyToID("_RegionNoiseSpeed"),
        x = Shader.PropertyToID("_RegionX"),
        y = Shader.PropertyToID("_RegionY"),
        index = Shader.PropertyToID("_RegionIndex"),
        start = Shader.PropertyToID("_RegionStart"),
        end = Shader.PropertyToID("_RegionEnd"),
        startTime = Shader.PropertyToID("_RegionStartTime"),
        loopTime = Shader.PropertyToID("_RegionLoopTime"),
    };

    /// <summary>
    /// Standalone IDs outside the region sets. SkyboxChange and SkyboxChanger write their 0 to 1
    /// ratio under blend on RenderSettings.skybox.
    /// </summary>
    public static int mirror = Shader.PropertyToID("_Mirror");
    public static int blend = Shader.PropertyToID("_Blend");

    public static int intensity = Shader.PropertyToID("_Intensity");
    public static int brightness = Shader.PropertyToID("_Brightness");

    public static int linesize = Shader.PropertyToID("_Linesize");
    public static int pixelcount = Shader.PropertyToID("_Pixelcount");

    public static int windStrength = Shader.PropertyToID("_WindStrength");

    /// <summary>
    /// Numbered region IDs. Entry i holds the ID for the name with i + 1 appended, so regions[0] is
    /// _Region1 and regions[15] is _Region16.
    /// </summary>
    public static int[] regions;

    /// <summary>
    /// With an explicit static constructor, the type initializes on first access to any static
    /// member. The field initializers above run before this body, so every ID is ready together.
    /// </summary>
    static ShaderID() {
        regions = new int[16];

        // The loop bound is fixed at 16, so higher region numbers have no cached ID here.
        for (int i = 0; i < 16; i++) {
            regions[i] = Shader.PropertyToID($"_Region{i + 1}");
        }
    }

    /// <summary>
    /// A plain struct of IDs, so assigning noRegion or inRegion to a local copies every ID rather
    /// than sharing them.
    /// </summary>
    public struct RegionSpecific {
        /// <summary>
        /// Each field holds only an ID. The value type stored under it depends on which Material
        /// setter the caller uses with it.
        /// </summary>
        public int emission;
        public int contrast;
        public int cutoff;
        public int scrollSpeedX;
        public int scrollSpeedY;
        public int scale;
        public int saturation;
        public int hue;
        public int shiftMap;
        public int tint;
        public int mainTex;
        public int diffuse;
        public int highlightMap;
        public int highlightBrightness;
        public int shadowMap;
        public int shadowBrightness;
        public int distortionScale;
        public int distortionOffset;
        public int distortionSpeed;
        public int secondTex;
        public int tint2;
        public int scale2;
        public int thirdTex;
        public int tint3;
        public int scale3;
        public int fourthTex;
        public int tint4;
        public int scale4;
        public int splatMap;
        public int mergeBrightness;
        public int noiseScale;
        public int noiseSpeed;
        public int x;
        public int y;
        public int index;
        public int start;
        public int end;
        public int startTime;
        public int loopTime;
    };
}
