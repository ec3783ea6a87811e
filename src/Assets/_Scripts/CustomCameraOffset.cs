using UnityEngine;

/// <summary>
/// Beschreibt die benutzerdefinierte Camera-Level-Transformation, in diesem Fall nur die Postion.
/// </summary>
public sealed class CustomCameraOffset : MonoBehaviour
{
    public void Start()
    {
        PlayerInfo.Data player = PlayerInfo.GetPlayer();
        // Without a player this does nothing. Otherwise this transform becomes the camera's custom
        // offset.
        if (player == null)
            return;
        player.cameraController.customOffset = transform;
    }
}
