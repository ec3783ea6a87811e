/*
 * Shows v plus Application.version, adding -demo for the Demo game type, -dev for Beta and nothing
 * for any other type.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public sealed class VersionText : MonoBehaviour {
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

        GetComponent<Text>().text = "v" + Application.version + typeDescription;
    }
}
