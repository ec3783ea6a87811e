using UnityEngine;

public class CompassObject : MonoBehaviour
{
	[SerializeField] private Sprite icon = null;
	[SerializeField] private int index = 0;

	private void Start()
	{
		Compass.self.AddMarker(base.gameObject, this.icon, this.index);
	}

	private void OnDisable()
	{
		Compass.self.RemoveMarker(base.gameObject);
	}
}
