/*
 * Wait pauses game time after the next fixed update and checks each frame until the scene named
 * sceneName is loaded. It then unloads unused assets, restores a time scale of 1 and fires
 * onFinishWaiting.
 */
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable IDE0090

public sealed class
	WaitUntilSceneLoaded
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
		yield return Utilities.yieldFixedUpdate;
		Time.timeScale = 0f;
		while(!SceneManager.GetSceneByName(sceneName).isLoaded)
		{
			yield return null;
		}
		PlayerInfo.UnloadUnusedAssets();
		Time.timeScale = 1f;
		onFinishWaiting.Invoke();
	}
}
