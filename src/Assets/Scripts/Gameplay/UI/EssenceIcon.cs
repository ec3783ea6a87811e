using UnityEngine;
using UnityEngine.UI;

using System.Collections;

/// <summary>
/// An essence's icon in the essence UI: its colored sprites, the animated ones playing in a loop where asked.
/// </summary>
public sealed class EssenceIcon : MonoBehaviour
{
    [SerializeField] private Image basis;
    [SerializeField] private Image left;
    [SerializeField] private Image center;
    [SerializeField] private Image right;

    private Coroutine animating;

    public void Set(Essence essence, bool animated)
    {
	var sprites = essence.colored;
	basis.sprite = sprites.basis;
	left.sprite = sprites.left;
	center.sprite = sprites.center;
	right.sprite = sprites.right;

	if (animating != null) StopCoroutine(animating);
	animating = animated && sprites.animated.Length > 0 ? StartCoroutine(Animating(sprites)) : null;
    }

    private IEnumerator Animating(Essence.SpriteSet sprites)
    {
	float startTime = Time.time;
	while (true)
	{
	    float ratio = (Time.time - startTime) / sprites.animationDuration % 1f;
	    center.sprite = sprites.animated[(int)(ratio * sprites.animated.Length)];
	    yield return null;
	}
    }
}
