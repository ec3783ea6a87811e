/*
 * Sets a float shader property at start to a random value from min to max, both included.
 */
using UnityEngine;

public sealed class RandomShaderValue : RandomShaderParameter {
	[SerializeField]
	float min;
	[SerializeField]
	float max;

	void Start () {
		material.SetFloat (propertyName, Random.Range (min, max));
	}
}
