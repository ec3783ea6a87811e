/*
 * Same label as VersionText, v plus Application.version with -demo for Demo or -dev for Beta,
 * written to a TextMeshPro component.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public sealed class VersionTextPro : MonoBehaviour {
    void Start() {
        string typeDescription = "";

        switch (Settings.gameType) {
            case GameType.Demo:
                typeDescription = "-demo";
                break;
            case GameType.Beta:
                typeDescription = "-dev";
                break;
        }

        GetComponent<TextMeshProUGUI>().text = "v" + Application.version + typeDescription;
    }
}
