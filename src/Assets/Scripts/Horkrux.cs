/*
 * Destroys its own GameObject once every entry in horkrux is destroyed or unset, recounting every
 * frame. An empty array never triggers it.
 */
using UnityEngine;

public sealed class Horkrux : MonoBehaviour
{
	[SerializeField] private GameObject[] horkrux;
	private int count;

	void Start()
	{
		count = horkrux.Length;
	}

	void Update()
	{
		// The count restarts from the array length each frame and drops once for each missing
		// entry.
		count = horkrux.Length;

		for(int i = 0; i < horkrux.Length; i++)
		{
			if(horkrux[i] == null)
			{
				count--;
			}
			if(count == 0)
			{
				Destroy(gameObject);
			}
		}
	}
}
