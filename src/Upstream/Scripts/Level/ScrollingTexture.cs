/*
 * Each frame adds speed times deltaTime to the offset and drops its whole part, keeping it in [0,
 * 1): 0.9 plus 0.3 becomes 0.2.
 */
using UnityEngine;

/// <summary>
/// Scrolls a texture of the renderer's material while enabled.
/// </summary>
public sealed class ScrollingTexture : MonoBehaviour
{
	[SerializeField]
	private Vector2 speed = new Vector2(0f, 1f);

	[SerializeField]
	private string textureName = "_MainTex";

	[SerializeField]
	private int materialIndex;

	private Material material;
	private Vector2 offset;

	private void Awake()
	{
		// Renderer.materials instances this renderer's own copies.
		material = GetComponent<Renderer>().materials[materialIndex];
	}

	private void Update()
	{
		offset += speed * Time.deltaTime;
		offset.x -= Mathf.Floor(offset.x);
		offset.y -= Mathf.Floor(offset.y);
		material.SetTextureOffset(textureName, offset);
	}
}
