using UnityEngine;

/// <summary>
/// A trigger region whose camera settings the main player's camera uses while the player stays inside (read by PlayerTrigger).
/// </summary>
public sealed class CameraRegion : MonoBehaviour
{
    public PlayerCameraSettings data;
}
