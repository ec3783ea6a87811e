/*
 * OnEnable swaps in the given mesh and materials only where both the component and a replacement
 * exist, remembering what was there. OnDisable restores only what was remembered and clears it, so
 * a second disable changes nothing.
 */
using UnityEngine;

/// <summary>
/// While enabled, the object shows another mesh (and materials, if given); disabling brings the old ones back.
/// </summary>
public sealed class MeshChanger : MonoBehaviour
{
	[SerializeField]
	private Mesh mesh;

	[SerializeField]
	private Material[] materials = new Material[0];

	private Mesh previousMesh;
	private Material[] previousMaterials;

	private void OnEnable()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter && mesh)
		{
			previousMesh = filter.sharedMesh;
			filter.sharedMesh = mesh;
		}

		Renderer renderer = GetComponent<Renderer>();
		// An empty array means keep the current materials; nothing is then restored.
		if (renderer && materials.Length > 0)
		{
			previousMaterials = renderer.sharedMaterials;
			renderer.sharedMaterials = materials;
		}
	}

	private void OnDisable()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter && previousMesh)
		{
			filter.sharedMesh = previousMesh;
		}
		previousMesh = null;

		Renderer renderer = GetComponent<Renderer>();
		if (renderer && previousMaterials != null)
		{
			renderer.sharedMaterials = previousMaterials;
		}
		previousMaterials = null;
	}
}
