/*
 * At start, clamps the player camera's yaw between minYaw and maxYaw, each in 0 to 360.
 * RestrictYaw applies the same limits to any controller passed in.
 */
using UnityEngine;

public sealed class RestrictCameraYaw : MonoBehaviour
{
    [Range(0, 360), SerializeField] private float minYaw = 0;
    [Range(0, 360), SerializeField] private float maxYaw = 360;

    private void Start()
    {
        var player = PlayerInfo.GetPlayer();
        // With no player found, nothing is clamped.
        if (player == null) return;

        RestrictYaw(player.cameraController);
    }

    public void RestrictYaw(PlayerCameraController cameraController)
    {
        cameraController.clampYaw = true;
        cameraController.minYaw = minYaw;
        cameraController.maxYaw = maxYaw;
    }
}
