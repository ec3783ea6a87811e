/*
 * When the player enters, oldcam is deactivated and newcam is activated. Unassigned references
 * fall back to a scene lookup by name, and the result is kept in the field.
 */
using UnityEngine;

public sealed class Resetcam : MonoBehaviour
{
	[SerializeField] private GameObject oldcam;
	[SerializeField] private GameObject newcam;

	private void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();

		if(!PlayerInfo.IsPlayer(player))
		{
			return;
		}

		if(oldcam == null)
		{
			// GameObject.Find returns only active objects, so this fallback works only while the
			// named camera is active.
			oldcam = GameObject.Find("Cutscenecam");
		}
		if(newcam == null)
		{
			newcam = GameObject.Find("RealCamera");
		}
		oldcam.SetActive(false);
		newcam.SetActive(true);
	}

}
