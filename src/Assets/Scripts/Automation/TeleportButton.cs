/*
 * List entry created by TestPorter, which sets its label and target transform; a click hands that
 * transform to porter.ButtonClicked.
 */
using UnityEngine;
using UnityEngine.UI;
public sealed class TeleportButton : MonoBehaviour
{
    [SerializeField] Text buttonText;

    private Transform port;
    TestPorter porter;

    public void OnClick() {
        porter.ButtonClicked(port);
    }
    public void SetText(string text) {
        buttonText.text = text;
    }
    public void SetTransform(Transform pos) {
        port = pos;
    }
    public Transform GetPort() {
        return port;
    }
}
