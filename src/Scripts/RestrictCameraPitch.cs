/*
 * At start, clamps the player camera's pitch to the serialized range. RestrictPitch applies the
 * same limits to any camera controller passed in.
 */
using UnityEngine;

public sealed class RestrictCameraPitch : MonoBehaviour
{
    [Range(-90, 90), SerializeField] private float minPitch = -90, maxPitch = 90;

    private void Start()
    {
        var player = PlayerInfo.GetPlayer();
        // With no player found, nothing is clamped.
        if (player == null) return;

        RestrictPitch(player.cameraController);
    }

    public void RestrictPitch(PlayerCameraController cameraController)
    {
        cameraController.clampPitch = true;
        cameraController.minPitch = minPitch;
        cameraController.maxPitch = maxPitch;
    }
}
