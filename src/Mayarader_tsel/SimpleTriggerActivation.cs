/*
 * On each player entry, activates a stored object and points the player's camera controller at
 * CamFollowTarget with a one-second targetDuration. It also calls SceneShake.Shake with 20.
 */
using UnityEngine;

public sealed class SimpleTriggerActivation : MonoBehaviour
{
	[SerializeField]
	GameObject activatableObject;

    [SerializeField]
    Transform CamFollowTarget;

    [SerializeField]
    ObjectShaker SceneShake;
    
    void OnTriggerEnter(Collider other)
		{
			if (other.GetComponentInParent<Entity>() is not Player)
			{
				return;
			}

			activatableObject.SetActive(true);

			PlayerInfo.Data playerData = PlayerInfo.GetPlayer();
			playerData.cameraController.target = CamFollowTarget;
			playerData.cameraController.targetDuration = 1f;
			SceneShake.Shake(20f);
		}
}
