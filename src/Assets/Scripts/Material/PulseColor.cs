/*
 * Pulses one colour property of one material between two colours.
 */
using UnityEngine;

public sealed class PulseColor : MonoBehaviour {
    [SerializeField]
    string value = "_Tint";
    [SerializeField]
    float duration = 1;
    [SerializeField]
    Color minimum = Color.black;
    [SerializeField]
    Color maximum = Color.white;
    [SerializeField]
    int materialIndex;

    Renderer renderer;
    int valueID;
    float phase;

    void Awake() {
        renderer = GetComponent<Renderer>();
        Material[] materials = renderer.materials;

        valueID = Shader.PropertyToID(value);
    }

    void Update() {
        // Makes one full cycle every duration seconds. Since (1 + cos) / 2 starts at 1, the colour
        // begins at maximum and reaches minimum halfway through, for example at 1 s when duration
        // is 2.
        phase += Mathf.PI * Time.deltaTime * 2 / duration;
        renderer.sharedMaterials[materialIndex].SetColor(valueID, Color.Lerp(minimum, maximum, (1 + Mathf.Cos(phase)) / 2));
    }

}
