/*
 * Displays input icons by assigning them to a SpriteRenderer's sprite.
 */
using UnityEngine;

public sealed class InputSprite : InputDisplay<Sprite> {
    [SerializeField] private SpriteRenderer renderer;

    protected sealed override void SetIcon(Sprite icon) {
        renderer.sprite = icon;
    }
}
