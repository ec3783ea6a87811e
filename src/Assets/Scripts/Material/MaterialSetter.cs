/*
 * Replaces all materials on a renderer, by default the one on this object, with a fixed list.
 */
using UnityEngine;

public sealed class MaterialSetter : MonoBehaviour {
	[SerializeField]
	Material[] materials;
	[SerializeField]
	Renderer renderer;

	void Awake () {
		if (!renderer) {
			renderer = GetComponent<Renderer> ();
		}
	}

	public void SetMaterials () {
		renderer.materials = materials;
	}
}
