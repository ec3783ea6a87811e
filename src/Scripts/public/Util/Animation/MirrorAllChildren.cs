/*
 * Negates the local scale of each direct child. With autoMirror, enabling mirrors and disabling
 * mirrors back, because applying it twice restores the original scale.
 */
using UnityEngine;

#pragma warning disable IDE0090

public sealed class MirrorAllChildren : MonoBehaviour
{
	[SerializeField]
	bool autoMirror;

	void OnEnable()
	{
		if(autoMirror)
		{
			Mirror();
		}
	}

	void OnDisable()
	{
		if(autoMirror)
		{
			Mirror();
		}
	}

	public void Mirror(
	)
	{
		foreach(Transform child in transform)
		{
			child.localScale = -child.localScale;
		}
	}
}
