using UnityEngine;

/// <summary>
/// The camera a player blends to in scan mode (view ratio towards 1) and in apply mode (towards -1).
/// </summary>
[System.Serializable]
public sealed class PlayerViewSettings
{
    public PlayerCameraSettings scanCamera;
    public PlayerCameraSettings applyCamera;

    public void LerpViewCamera(PlayerCameraSettings cameraSettings, PlayerCameraSettings perspectiveCameraSettings, float viewRatio)
    {
        var view = viewRatio < 0 ? applyCamera : scanCamera;
        if (view)
            cameraSettings.Lerp(perspectiveCameraSettings, view, Mathf.Abs(viewRatio));
        else
            cameraSettings.Set(perspectiveCameraSettings);
    }
}
