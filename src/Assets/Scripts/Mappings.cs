/*
 * Asset holding serialized texture-to-value pairs, which GenerateDict turns into a dictionary
 * keyed by texture.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Mappings<T> : ScriptableObject {
	[SerializeField]
	Utilities.TextureMapping<T>[] mappings;

	public Dictionary<Texture, T> GenerateDict () {
		return Utilities.GenerateDict (mappings);
	}
}
