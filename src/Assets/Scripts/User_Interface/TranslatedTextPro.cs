/*
 * TextMeshPro counterpart of TranslatedText: writes the text and the font asset, keeping the
 * current value for whichever argument is null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public sealed class TranslatedTextPro : TranslatableString<TMP_FontAsset> {
    protected sealed override void SetName(string name, TMP_FontAsset font) {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

        if (name != null) {
            text.text = name;
        }

        if (font != null) {
            text.font = font;
        }
    }
}
