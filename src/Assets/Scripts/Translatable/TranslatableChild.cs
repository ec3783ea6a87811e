/*
 * Activates only the child whose index equals the current language value; language 1 shows the
 * second child.
 */
using UnityEngine;

public sealed class TranslatableChild : Translatable {
    public sealed override void ReloadText() {
        Transform trans = transform;

        for (int i = 0, childCount = trans.childCount; i < childCount; ++i) {
            trans.GetChild(i).gameObject.SetActive(Settings.self.language == (SupportedLanguage) i);
        }
    }
}
