/*
 * Shine stops any running fade and starts a new one that lowers the material's emission linearly
 * from emission to 0 over duration, then sets exactly 0.
 */
using System.Collections;
using UnityEngine;

// Lets an object's material light up and fade back.
public sealed class ObjectShine : MonoBehaviour {
    [SerializeField] private float duration = 0.5f;
    [SerializeField] private float emission = 1;

    public void Shine() {
        StopAllCoroutines();
        // Renderer.material is this renderer's own copy, so other renderers sharing the material
        // don't shine.
        StartCoroutine(Shining(GetComponent<Renderer>().material));
    }

    private IEnumerator Shining(Material material) {
        float startTime = Time.time;
        while (Time.time < startTime + duration) {
            material.SetFloat(ShaderID.noRegion.emission, emission * (1 - (Time.time - startTime) / duration));
            yield return null;
        }
        material.SetFloat(ShaderID.noRegion.emission, 0);
    }
}
