/*
 * Writes sphere-region data into a list of materials every frame, and copies a source material's
 * settings into them through RegionMaterial.Set.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MaterialRegion : SphereRegion {
	protected List<Material> renderMaterials = new List<Material> ();
	
	void UpdateMaterial (Material renderMaterial) {
		int count = properties.colliders.Length;
		for (int colIndex = 0; colIndex < count; colIndex ++) {
			SphereCollider collider = properties.colliders [colIndex];
			Vector4 vec;
			// A missing, disabled or inactive collider is written as a zero vector, but its slot
			// still counts toward regionCount.
			if (collider && collider.enabled && collider.gameObject.activeInHierarchy) {
				// xyz is the world centre, from the collider's local centre rotated into place; w
				// carries the radius.
				vec = collider.transform.position + (collider.transform.rotation * collider.center);
				vec.w = collider.radius;
			} else {
				vec = Vector4.zero;
			}
			// ShaderID.regions must hold at least as many ids as there are colliders.
			renderMaterial.SetVector (ShaderID.regions [colIndex], vec);
		}

		renderMaterial.SetInt (ShaderID.regionCount, count);
		renderMaterial.SetFloat (ShaderID.regionBorderSize, properties.visuals.borderSize);
		renderMaterial.SetColor (ShaderID.regionBorderColor, properties.visuals.borderColor);
	}

	public void RefreshMaterial (Material renderMaterial, Material material) {
		if (properties.visuals.borderBlur) {
			renderMaterial.EnableKeyword ("BLUR_REGION");
		} else {
			renderMaterial.DisableKeyword ("BLUR_REGION");
		}

		RegionMaterial.Set (renderMaterial, material);
	}

	void Update () {
		for (int index = 0; index < renderMaterials.Count; index ++) {
			UpdateMaterial (renderMaterials [index]);
		}
	}
}
