/*
 * Counts hits against a pool of phases × hitsPerPhase lives. Each hit scales healthBar's x to the
 * remaining fraction and raises events at phase boundaries and when lives run out. Blink and
 * BlinkMesh flash a material for 0.1 seconds through shader float properties.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class LifeEvent : MonoBehaviour {
    [SerializeField] private uint phases;
    [SerializeField] private uint hitsPerPhase;
    [SerializeField] private UltEvent onPhaseEnd, onLastPhaseEnd, onPhaseStart;
    [SerializeField] private RectTransform healthBar;
    private uint lifes;

    private void Start() {
        lifes = phases * hitsPerPhase;
    }

    public void Hit() {
        onPhaseStart.Invoke();
        lifes--;
        // With 3 phases of 4 hits, lifes is 7 after 5 hits, giving scale 7/12.
        healthBar.localScale = new Vector3((float)lifes / (phases * hitsPerPhase), 1, 1);

        // Fires whenever remaining lives reach a multiple of hitsPerPhase, including 0, so the
        // final hit raises both onPhaseEnd and onLastPhaseEnd.
        if (lifes % hitsPerPhase == 0) {
            onPhaseEnd.Invoke();
        }
        // lifes is unsigned, so this holds only at exactly 0.
        if (lifes <= 0) {
            onLastPhaseEnd.Invoke();
        }
    }

    public void Blink(SkinnedMeshRenderer mesh) {
        if (mesh.material.GetFloat(ShaderID.noRegion.emission) == -1) return;
        mesh.material.SetFloat(ShaderID.noRegion.contrast, -1);
        StartCoroutine(Blinking(mesh));
    }

    public void BlinkMesh(MeshRenderer mesh, float emission) {
        // Skips meshes already mid-blink, whose contrast stays -1 until BlinkingMesh restores it.
        if (mesh.material.GetFloat(ShaderID.noRegion.contrast) == -1) return;
        mesh.material.SetFloat(ShaderID.noRegion.emission, 1f);
        mesh.material.SetFloat(ShaderID.noRegion.contrast, -1f);
        StartCoroutine(BlinkingMesh(mesh, emission));
    }

    private IEnumerator Blinking(SkinnedMeshRenderer mesh) {
        yield return new WaitForSeconds(0.1f);
        mesh.material.SetFloat(ShaderID.noRegion.emission, 0);
        mesh.material.SetFloat(ShaderID.noRegion.contrast, 0);
    }
    private IEnumerator BlinkingMesh(MeshRenderer mesh, float emission) {
        yield return new WaitForSeconds(0.1f);
        // Restores emission to the caller's value rather than to 0.
        mesh.material.SetFloat(ShaderID.noRegion.emission, emission);
        mesh.material.SetFloat(ShaderID.noRegion.contrast, 0f);
    }
}
