/*
 * Swaps the Image sprite to the entry matching the current language.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public sealed class TranslatableImage : Translatable {
    [System.Serializable]
    private struct LanguageSprite {
        public SupportedLanguage language;
        public Sprite sprite;
    }

    UnityEngine.UI.Image image = null;
    [SerializeField] LanguageSprite[] languageSprites = null;

    public sealed override void ReloadText() {
        // Looked up lazily, since ReloadText is public and can run apart from Start.
        if (!image) {
            image = GetComponent<UnityEngine.UI.Image>();
        }

        // The first matching entry wins; with no match, the sprite is left unchanged.
        foreach (LanguageSprite languageSprite in languageSprites) {
            if (Settings.self.language == languageSprite.language) {
                image.sprite = languageSprite.sprite;
                return;
            }
        }
    }
}
