/*
 * Destroys a butterfly at start if its index is already activated in the collect context of the
 * save, and records collection by activating that index.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public sealed class ButterflyCollectible : MonoBehaviour
{
	public static bool canCollect = true;
	[SerializeField, Range(0, 31)]
	private byte index;

	private Collider collider;

	private void Awake()
	{
		collider = GetComponent<Collider>();
	}

	private void Start()
	{
		if (Savegame.self.activated.Contains(Fuchs.collectContext, index))
		{
			Destroy(gameObject);
		}
	}

	public void Collect()
	{
		Savegame.Activate(Fuchs.collectContext, index);
	}

	public void DisableCollection()
	{
		collider.enabled = false;
	}
}
