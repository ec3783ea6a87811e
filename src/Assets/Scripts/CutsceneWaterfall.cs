/*
 * When the player enters, the sprite child is detached from its Billboard and the player and that
 * child are turned toward the cutscene camera. The regular camera controller is then deactivated
 * and the cutscene camera object is activated.
 */
using UnityEngine;

public sealed class CutsceneWaterfall : MonoBehaviour
{
	[SerializeField] private GameObject cutscenecamref;
	[SerializeField] private GameObject followcam;
	[SerializeField] private GameObject playerfass;
	[SerializeField] private GameObject refpoint;

	private void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();

		if(!PlayerInfo.IsPlayer(player))
		{
			return;
		}

		// Assumes the player's child at index 2 holds the Billboard. Its rotation is reset before
		// it is aimed at the cutscene camera.
		player.transform.GetChild(2).gameObject.GetComponent<Billboard>().enabled = false;
		player.transform.GetChild(2).rotation = Quaternion.identity;
		player.transform.LookAt(cutscenecamref.transform.position);
		player.transform.GetChild(2).LookAt(cutscenecamref.transform.position);
		// The camera controller comes from PlayerInfo.GetPlayer(), not from the player that
		// entered.
		PlayerInfo.GetPlayer().cameraController.gameObject.SetActive(false);
		cutscenecamref.SetActive(true);
	}
}
