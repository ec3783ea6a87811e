/*
 * Holds the background image, dialog path and found flag for one gem row, filled in by whatever
 * menu lists gems.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class GemEntry : MonoBehaviour
{
    public Image background;
    public string dialogPath;
    public bool found { get; set; }
}
