/*
 * Loads and unloads, additively, the scene whose name matches this GameObject's name. Enter and
 * Exit count overlapping regions, and SetLoaded can force the scene to stay loaded. Update
 * compares the wanted state with isLoaded and acts only once loadTime or unloadTime seconds of
 * unscaled time have passed since the last Enter, Exit or SetLoaded call. In the Demo game type
 * the component removes itself after setting its layer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable IDE0090, IDE0052, CS0169

public sealed class TriggerSceneLoaded : MonoBehaviour
{
	[SerializeField]
	float loadTime = 1f;
	[SerializeField]
	float unloadTime = 4f;

	uint triggerCount;
	bool insideRegion;
	bool isLoaded;
	[SerializeField]
	bool loadWhenOutside;
	float lastTime;
	bool forceLoaded;

	void Start()
	{
		Utilities.SetLayer(gameObject, "PlayerTriggerable", true);
		if(Settings.gameType == GameType.Demo)
		{
			Destroy(this);
			return;
		}
		if(SceneManager.GetSceneByName(name).isLoaded)
		{
			isLoaded = true;
		}
		lastTime = Time.unscaledTime;
	}

	public void Enter()
	{
		insideRegion =
			++triggerCount != 0;
		if(SceneManager.GetSceneByName(name).isLoaded)
		{
			isLoaded = true;
		}
		lastTime = Time.unscaledTime;
	}

	public void SetLoaded(
		bool loaded
	)
	{
		forceLoaded = loaded;
		lastTime = Time.unscaledTime;
	}

	void Update()
	{
		// loadWhenOutside inverts the region test, so with it set the scene is wanted while
		// nothing is inside. forceLoaded overrides both cases.
		var shouldLoad =
			forceLoaded ||
			insideRegion != loadWhenOutside;
		if(shouldLoad == isLoaded)
		{
			return;
		}

		if(shouldLoad)
		{
			if(Time.unscaledTime < lastTime + loadTime)
			{
				return;
			}
			_ = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
			isLoaded = true;
		}
		else
		{
			if(Time.unscaledTime < lastTime + unloadTime)
			{
				return;
			}
			_ = SceneManager.UnloadSceneAsync(name, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
			isLoaded = false;
		}
	}

	public void Exit()
	{
		insideRegion =
			--triggerCount != 0;
		lastTime = Time.unscaledTime;
	}
}
