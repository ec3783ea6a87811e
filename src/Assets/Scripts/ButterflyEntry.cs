/*
 * Holds one butterfly slot's images, dialog path and revealed icon texture.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ButterflyEntry : MonoBehaviour
{
    public Image background;
    public RawImage icon;
    public string dialogPath;
    public Texture texture;
}
