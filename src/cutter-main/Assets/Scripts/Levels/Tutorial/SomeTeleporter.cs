/*
 * Moves the main player to a given transform's position, waiting until the end of the current
 * frame before moving.
 */
using System.Collections;
using UnityEngine;

public sealed class SomeTeleporter : MonoBehaviour
{
	public void TeleportPlayer(Transform location)
	{
		StartCoroutine(Teleport(location.position));
	}

	private IEnumerator Teleport(Vector3 position)
	{
		yield return new WaitForEndOfFrame();
		PlayerInfo.GetMainPlayer().transform.position = position;
	}
}
