/*
 * Wait starts a coroutine that checks PlayerInfo.blocked once per frame and fires onFinishWaiting
 * as soon as it is false, which is at once if it is already false.
 */
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable IDE0090

public sealed class
	WaitUntilPlayerUnblocked
	:
	MonoBehaviour
{
	[SerializeField]
	string sceneName = default;
	[SerializeField]
	UltEvent onFinishWaiting = default;

	public void Wait(
	)
	{
		_ = StartCoroutine(Waiting());
	}

	IEnumerator Waiting(
	)
	{
		while(PlayerInfo.blocked)
		{
			yield return null;
		}
		onFinishWaiting.Invoke();
	}
}
