/*
 * Holds two serialized flags; its Start coroutine waits one frame and ends.
 */
using System.Collections;
using UnityEngine;

public sealed class EssenceMover : MonoBehaviour
{
	[SerializeField]
	bool scan;
	[SerializeField]
	bool once;

	IEnumerator Start()
	{
		yield return null;
	}
}
