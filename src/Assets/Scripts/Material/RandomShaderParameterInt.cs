/*
 * Sets a shader float at start to a random integer from min up to, but not including, max.
 */
using UnityEngine;

public sealed class RandomShaderValueInt : RandomShaderParameter {
	[SerializeField]
	int min;
	[SerializeField]
	int max;

	void Start () {
		material.SetFloat (propertyName, Random.Range (min, max));
	}
}
