/*
 * Base for components setting propertyName on one renderer material, chosen by materialIndex and
 * fetched once, then cached.
 */
using UnityEngine;

public abstract class RandomShaderParameter : MonoBehaviour {
	[SerializeField]
	protected string propertyName;
	[SerializeField]
	uint materialIndex;

	Material cachedMaterial;

	protected Material material {
		get {
			if (!cachedMaterial) {
				cachedMaterial = GetComponent<Renderer> ().materials [(int)materialIndex];
			}
			return cachedMaterial;
		}
	}
}
