/*
 * Fills the village with creature prefabs and lights candles from saved activation counts for two
 * contexts. The target number of creatures is the first count plus five minus eight for each of
 * the second, and zero or less spawns none. Spawned creatures are parented under the first child,
 * which Activation and Deactivation show and hide.
 */
using System;
using UnityEngine;

public sealed class FurryVillage : MonoBehaviour
{
	[SerializeField]
	private GameObject[] prefabs;
	[SerializeField]
	private GameObject[] candles;

	private void Start()
	{
		byte count = Savegame.self.activated.Count(21U);
		byte count2 = Savegame.self.activated.Count(23U);
		// Example: counts 3 and 0 give 8 creatures; counts 3 and 1 give 0.
		int num = (int)count + 5 - (int)(count2 * 8);
		for (int i = 0; i < num; i++)
		{
			Vector3 position = Utilities.RandomPosInCircle(base.transform.position, 6f, base.transform.forward, base.transform.right);
			// Prefabs cycle through the first three entries.
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabs[i % 3], position, Quaternion.identity);
			gameObject.GetComponent<EtoiStateManager>().homePosition = position;
			gameObject.transform.parent = base.gameObject.transform.GetChild(0);
		}
		// One candle is lit for each activation in the first context.
		for (int j = 0; j < (int)count; j++)
		{
			this.candles[j].SetActive(true);
		}
	}

	/// <summary>
	/// Tops up to the same target number, counting the first child's current children as already
	/// present, so only the difference is spawned. Unlike Start, it does not set homePosition.
	/// </summary>
	public void FurrySpawn()
	{
		byte count = Savegame.self.activated.Count(21U);
		byte count2 = Savegame.self.activated.Count(23U);
		int num = (int)count + 5 - (int)(count2 * 8);
		int childCount = base.gameObject.transform.GetChild(0).childCount;
		for (int i = childCount; i < num; i++)
		{
			Vector3 position = Utilities.RandomPosInCircle(base.transform.position, 6f, base.transform.forward, base.transform.right);
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabs[i % 3], position, Quaternion.identity);
			gameObject.transform.parent = base.gameObject.transform.GetChild(0);
		}
	}

	public void Deactivation()
	{
		base.gameObject.transform.GetChild(0).gameObject.SetActive(false);
	}

	public void Activation()
	{
		base.gameObject.transform.GetChild(0).gameObject.SetActive(true);
	}
}
