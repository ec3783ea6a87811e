/*
 * Sets what shows at the wheel from the essences of the river and the wheel. CheckBurning shows
 * water for a "Water" river and lava for a "Lava" river. If the river is "Lava" and the wheel is
 * "Wood", it instead hides both, enables the wheel's MeshChanger, stops the scrolling lines and
 * plays the "Kaputt" animator state. DestroyVulcan separately switches on the lava river and its
 * particle objects.
 */
using UnityEngine;

public sealed class Schaufelrad : MonoBehaviour
{
	[SerializeField]
	private GameObject lavaRiver;

	[SerializeField]
	private GameObject[] lavaRiverParticles;

	private bool destroyed;

	[SerializeField]
	private EssenceObject wheel;

	[SerializeField]
	private EssenceObject river;

	[SerializeField]
	private GameObject water;

	[SerializeField]
	private GameObject lava;

	[SerializeField]
	private ScrollingTexture[] lines;

	public void DestroyVulcan()
	{
		lavaRiver.SetActive(value: true);
		for (int i = 0; i < lavaRiverParticles.Length; i++)
		{
			lavaRiverParticles[i].SetActive(value: true);
		}
	}

	public void CheckBurning()
	{
		if (destroyed)
		{
			return;
		}
		switch (river.currentEssence.name)
		{
		case "Water":
			water.SetActive(value: true);
			lava.SetActive(value: false);
			break;
		case "Lava":
			if (wheel.currentEssence.name == "Wood")
			{
				water.SetActive(value: false);
				lava.SetActive(value: false);
				wheel.GetComponent<MeshChanger>().enabled = true;
				ScrollingTexture[] array = lines;
				foreach (ScrollingTexture scrollingTexture in array)
				{
					scrollingTexture.enabled = false;
				}
				GetComponent<Animator>().Play("Kaputt");
			}
			else
			{
				water.SetActive(value: false);
				lava.SetActive(value: true);
			}
			break;
		// Any other river essence hides both water and lava.
		default:
			water.SetActive(value: false);
			lava.SetActive(value: false);
			break;
		}
	}
}
