/*
 * Region that drives a set of renderers, with one material list per state. OnCycle picks the list
 * for cycleIndex. Apply puts that list on every renderer and rebuilds the materials that the base
 * class updates each frame. Refresh copies the chosen list's settings into the renderers' own
 * materials, and Init links an EssenceMap on each renderer back to this region.
 */
using UnityEngine;

public sealed class RendererRegion : MaterialRegion {
	[SerializeField]
	Renderer[] renderers;
	[System.Serializable]
	public struct MaterialList {
		public Material [] materials;
	}
	[SerializeField]
	MaterialList[] materialLists = new MaterialList[1];

	public Material [] materials { get; private set;}

	protected sealed override uint stateCount {
		get {
			return (uint)materialLists.Length;
		}
	}

	protected override void Init () {
		foreach (Renderer rend in renderers) {
			EssenceMap essenceMap = rend.GetComponent<EssenceMap> ();
			if (!essenceMap) {
				essenceMap = rend.gameObject.AddComponent<EssenceMap> ();
			}
			essenceMap.region = this;
		}
	}

	protected sealed override void Refresh () {
		if (!isActiveAndEnabled) {
			return;
		}

		foreach (Renderer rend in renderers) {
			if (rend) { // Not destroyed
				// Pairs materials by slot up to the shorter array. For example, a renderer with 3
				// materials and a list of 2 has only its first 2 refreshed.
				int len = rend.materials.Length;
				if (materials.Length < len) {
					len = materials.Length;
				}

				for (uint index = 0; index < len; index ++) {
					foreach (Material mat in rend.materials) {
						RefreshMaterial (rend.materials [index], materials [index]);
					}
				}
			}
		}
	}

	void RefreshMaterials () {
		renderMaterials.Clear ();
		foreach (Renderer rend in renderers) {
			if (rend) {
				foreach (Material mat in rend.materials) {
					renderMaterials.Add (mat);
				}
			}
		}
	}

	void OnEnable () {
		RefreshMaterials ();
	}
	
	void OnDisable () {
		foreach (Renderer rend in renderers) {
			if (rend) { // Not destroyed
				foreach (Material mat in rend.materials) {
					// Turns off the REGION keyword that RegionMaterial.Set enabled.
					mat.DisableKeyword ("REGION");
				}
			}
		}
	}

	public sealed override void Apply () {
		foreach (Renderer rend in renderers) {
			rend.materials = materials;
		}
		// Rebuilt after the swap so that the per-frame updates reach the renderers' current
		// materials.
		RefreshMaterials ();
	}

	protected sealed override void OnCycle () {
		materials = materialLists [cycleIndex].materials;
	}
}
