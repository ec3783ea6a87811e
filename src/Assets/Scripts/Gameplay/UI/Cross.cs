/*
 * Applies one serializable sprite set to a crosshair. Both images take the set's sprite and
 * colour, the rotator takes its speed, and only the cross image is scaled. A null set leaves
 * everything unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class Cross : MonoBehaviour
{
    [System.Serializable] public class Sprites
    {
	public Sprite cross;
	public Sprite overlay;
	public float rotationSpeed;
	public float scale = 1f;
	public Color color = Color.white;
    }

    [SerializeField] private Image cross;
    [SerializeField] private Image overlay;
    [SerializeField] private AxisRotator axisRotator;

    public void SetSprites(Sprites sprites)
    {
	if (sprites == null) return;

	cross.sprite = sprites.cross;
	overlay.sprite = sprites.overlay;

	cross.color = sprites.color;
	overlay.color = sprites.color;

	axisRotator.speed = sprites.rotationSpeed;
	cross.transform.localScale = Vector3.one * sprites.scale;
    }
}
