/*
 * Holds one file menu button's selection image, label and wave switcher.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public sealed class FileMenuButton : MonoBehaviour
{
    public Image selection;
    public TextMeshProUGUI text;
    public WaveSwitcher waveSwitcher;
}
