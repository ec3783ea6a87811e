/*
 * Builds the display text from prefix, translated entry and suffix, and passes it with the font
 * override to SetName.
 */
using UnityEngine;

public abstract class TranslatableString<Font> : Translatable {
    [SerializeField] bool ui = true;
    [SerializeField] string textFile = null;
    [SerializeField] string textKey = null;
    [SerializeField] string prefix = null;
    [SerializeField] string suffix = null;
    [SerializeField] OverrideList<Font> font;

    public void SetKey(string key) {
        textKey = key;
        ReloadText();
    }

    public sealed override void ReloadText() {
        string uiDirectory = ui ? "UI/" : "";
        // Example: with ui true and textFile Menu, the lookup uses UI/Menu. An empty textFile
        // gives null, which the subclasses treat as leaving the text unchanged.
        string text = textFile == "" ? null : prefix + Translation.Text(uiDirectory + textFile, textKey, false) + suffix;

        SetName(text, font.GetOverride());
    }

    protected abstract void SetName(string name, Font font);
}
