/*
 * Keeps a compass marker for this object while it is enabled: Start and every later enable add
 * one, and each disable removes it. OnEnable runs before Start the first time, so the started flag
 * prevents a second add.
 */
using UnityEngine;

public class CompassObject : MonoBehaviour
{
	[SerializeField] private Sprite icon = null;
	[SerializeField] private int index = 0;
	private bool started = false;

	private void Start()
	{
		Compass.self.AddMarker(base.gameObject, this.icon, this.index);
		this.started = true;
	}

	private void OnEnable()
	{
		if (this.started)
		{
			Compass.self.AddMarker(base.gameObject, this.icon, this.index);
		}
	}

	private void OnDisable()
	{
		Compass.self.RemoveMarker(base.gameObject);
	}
}
