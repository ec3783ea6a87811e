/*
 * Replaces the first slot of a renderer's shared materials with mat and leaves the other slots as
 * they were.
 */
using UnityEngine;

public sealed class MaterialChanger : MonoBehaviour {
	public MeshRenderer rend;
	public Material mat;
	Material [] materials;

	void Start () {
		materials = rend.sharedMaterials;
	}

	public void changeMat () {
		materials [0] = mat;
		rend.sharedMaterials = materials;
	}
}
