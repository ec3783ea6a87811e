using System.Collections;
using UltEvents;
using UnityEngine;

/// <summary>
/// A wheel of the outfit roulette: spins and stops on one of its icons at random, each icon as likely as its count of
/// fields; an icon set to "never" is marked and never chosen. Tells the chosen icon's index.
/// </summary>
public sealed class RandomWheel : MonoBehaviour
{
	[System.Serializable]
	private sealed class IndexEvent : UltEvent<int> { }

	[SerializeField]
	private Transform wheel;
	[SerializeField]
	private GameObject[] neverMarks;
	[SerializeField]
	private float spinDuration = 3f;
	[SerializeField]
	private float spinSpeed = 720f;
	[SerializeField]
	private IndexEvent onChosen;

	private int[] counts;
	private bool[] never;

	private void Awake()
	{
		counts = new int[neverMarks.Length];
		never = new bool[neverMarks.Length];
		for (int i = 0; i < counts.Length; i++)
		{
			counts[i] = 1;
		}
	}

	public void SetIconInfo(int index, int count, bool never)
	{
		counts[index] = count;
		SetIconNever(index, never);
	}

	public void SetIconNever(int index, bool never)
	{
		this.never[index] = never;
		neverMarks[index].SetActive(never);
	}

	public void Spin()
	{
		StartCoroutine(Spinning());
	}

	private IEnumerator Spinning()
	{
		for (float time = 0f; time < spinDuration; time += Time.deltaTime)
		{
			wheel.Rotate(0f, 0f, spinSpeed * (1f - time / spinDuration) * Time.deltaTime);
			yield return null;
		}

		int total = 0;
		for (int i = 0; i < counts.Length; i++)
		{
			if (!never[i])
			{
				total += counts[i];
			}
		}

		int field = Random.Range(0, total);
		int chosen = 0;
		while (never[chosen] || field >= counts[chosen])
		{
			if (!never[chosen])
			{
				field -= counts[chosen];
			}
			chosen++;
		}

		wheel.localRotation = Quaternion.Euler(0f, 0f, (chosen + 0.5f) * 360f / counts.Length);
		onChosen.Invoke(chosen);
	}
}
