/*
 * Each time it is enabled, scales the object from its Awake scale toward that scale multiplied per
 * axis by scaleFactor over time seconds, then holds there. reverseScale runs the same path from
 * the scaled size back to the original.
 */
using UnityEngine;

#pragma warning disable IDE0090

public sealed class ConstantScaler : MonoBehaviour
{
	[SerializeField]
	Vector3 scaleFactor = Vector3.zero;
	[SerializeField]
	float time = 0f;
	[SerializeField]
	bool reverseScale;

	Vector3 startScale;
	float startTime;

	void Awake()
	{
		startScale = transform.localScale;
	}

	void OnEnable()
	{
		startTime = Time.time;
	}

	void Update()
	{
		var factor = (Time.time - startTime)/time;
		if(factor > 1f)
		{
			factor = 1f;
		}
		if(reverseScale)
		{
			factor = 1.0f - factor;
		}
		transform.localScale = Vector3.Lerp(startScale, Vector3.Scale(startScale, scaleFactor), factor);
	}
}
