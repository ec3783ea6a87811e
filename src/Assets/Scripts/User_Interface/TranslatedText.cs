/*
 * Writes the translated text and font into the Text component, keeping the current value when
 * either one is null.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public sealed class TranslatedText : TranslatableString<Font> {
    protected sealed override void SetName(string name, Font font) {
        Text text = GetComponent<Text>();

        if (name != null) {
            text.text = name;
        }

        if (font != null) {
            text.font = font;
        }
    }
}
