/*
 * Pulses one float property of one material between minimum and maximum, frequency times per
 * second.
 */
using UnityEngine;

public sealed class PulseParameter : MonoBehaviour {
    [SerializeField]
    string value = "_Bringhtness";
    [SerializeField]
    float frequency = 1;
    [SerializeField]
    float minimum = 0.5f, maximum = 1.5f;
    [SerializeField]
    int materialIndex;

    Renderer renderer;
    int valueID;
    float offset;
    float amplitude;
    float phase;

    public void SetRange(float min, float max) {
        minimum = min;
        maximum = max;
        // Keeps the derived values in step, because changing minimum and maximum alone would not
        // change the pulse. The defaults 0.5 and 1.5 give an amplitude of 0.5 around 1.0.
        amplitude = (maximum - minimum) / 2;
        offset = minimum + amplitude;
    }

    void Awake() {
        amplitude = (maximum - minimum) / 2;
        offset = minimum + amplitude;

        renderer = GetComponent<Renderer>();
        Material[] materials = renderer.materials;

        valueID = Shader.PropertyToID(value);
    }

    void Update() {
        phase += Mathf.PI * Time.deltaTime * 2 * frequency;
        renderer.sharedMaterials[materialIndex].SetFloat(valueID, offset + (Mathf.Cos(phase) * amplitude));
    }

}
