/*
 * Turns any UI Graphic into a pointer button. Pressing and releasing invoke serialized UltEvents
 * and can swap an Image between its own sprite and a pressed sprite. Hovering tints the graphic,
 * and leaving restores the color read in Awake.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public sealed class SimpleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
    IPointerExitHandler
{
    /// <summary>
    /// Only the RGB part is used; Awake drops the alpha before blending.
    /// </summary>
    [SerializeField] private Color hoverColor = new Color(0.85f, 0.85f, 0.85f, 0.75f);

    [SerializeField] private bool autoTogglePressed = true;

    [SerializeField] private UltEvent onClick;

    [SerializeField] private UltEvent onRelease;

    public Color color { get; private set; }

    private Graphic graphic;
    private Image image;

    private Sprite sprite;

    [SerializeField] private Sprite pressedSprite;

    public void SetPressed(bool pressed)
    {
        // sprite is set only when the Graphic is an Image and pressedSprite is assigned, so in
        // every other case this does nothing.
        if (!sprite) return;

        image.sprite = pressed ? pressedSprite : sprite;
    }

    private void Awake()
    {
        graphic = GetComponent<Graphic>();
        image = graphic as Image;
        if (image && pressedSprite) sprite = image.sprite;

        color = graphic.color;
        // Blends 75% toward the hover RGB with alpha 1; for a white base and the default 0.85 this
        // gives 0.8875 RGB and alpha 1.
        hoverColor = Color.Lerp(color, new Color(hoverColor.r, hoverColor.g, hoverColor.b), 0.75f);
    }

    public void OnPointerDown(PointerEventData dat)
    {
        onClick.Invoke();
        if (autoTogglePressed)
            SetPressed(true);
    }

    public void OnPointerUp(PointerEventData dat)
    {
        onRelease.Invoke();
        if (autoTogglePressed)
            SetPressed(false);
    }

    public void OnPointerEnter(PointerEventData dat)
    {
        graphic.color = hoverColor;
    }

    public void OnPointerExit(PointerEventData dat)
    {
        // Color changes made elsewhere after Awake are overwritten here.
        graphic.color = color;
    }
}
