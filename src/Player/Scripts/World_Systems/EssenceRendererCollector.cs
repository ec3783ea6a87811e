/*
 * Adds every renderer under this object, itself included, to the linked EssenceObject's renderers
 * in Awake and rebuilds its focusers so they cover them.
 */
using UnityEngine;

public sealed class EssenceRendererCollector : MonoBehaviour
{
	[SerializeField]
	EssenceObject essenceObject;

	void Awake()
	{
		var rendersA = essenceObject.renderers;
		var rendersB = GetComponentsInChildren<Renderer>();
		var renders = new Renderer[rendersA.Length + rendersB.Length];
		rendersA.CopyTo(renders, 0);
		rendersB.CopyTo(renders, rendersA.Length);
		essenceObject.renderers = renders;
		essenceObject.RefreshFocusers();
	}
}
