/*
 * Puts the sprite chosen for the current control scheme and language on a UI Image.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class InputImage : InputDisplay<Sprite>
{
	[SerializeField]
	private Image image;

	protected sealed override void SetIcon(Sprite icon)
	{
		image.sprite = icon;
	}
}
