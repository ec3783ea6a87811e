/*
 * Displays input icons by setting them as the renderer material's main texture.
 */
using UnityEngine;

public sealed class InputMainTexture : InputDisplay<Texture> {
    [SerializeField] private Renderer renderer;

    protected sealed override void SetIcon(Texture icon) {
        renderer.material.mainTexture = icon;
    }
}
