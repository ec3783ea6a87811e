using UnityEngine;

/// <summary>
/// The force field of the essence borders: every renderer under getRenderersInChildren is drawn with the
/// material layers, their ramp texture baked from the procedural gradient ramp.
/// </summary>
public sealed class ForceFieldController : MonoBehaviour
{
    private static readonly int rampTexture = Shader.PropertyToID("_Ramp");
    private const int rampWidth = 256;

    public GameObject getRenderersInChildren = null;
    public Material[] materialLayers = new Material[0];
    public Gradient procedrualGradientRamp = new Gradient();

    private Material[] layers;

    private void Start()
    {
        var ramp = new Texture2D(rampWidth, 1, TextureFormat.RGBA32, false);
        for (int x = 0; x < rampWidth; x++)
            ramp.SetPixel(x, 0, procedrualGradientRamp.Evaluate(x / (rampWidth - 1f)));
        ramp.Apply();

        layers = new Material[materialLayers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            layers[i] = new Material(materialLayers[i]);
            layers[i].SetTexture(rampTexture, ramp);
        }
    }

    private void LateUpdate()
    {
        foreach (var renderer in getRenderersInChildren.GetComponentsInChildren<Renderer>())
            renderer.sharedMaterials = layers;
    }

    private void OnDestroy()
    {
        Destroy(gameObject);
    }
}
