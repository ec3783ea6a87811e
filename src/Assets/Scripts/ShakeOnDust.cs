/*
 * Shakes the player's camera each time this object is enabled, using the configured strength and
 * duration; if PlayerInfo returns no player, nothing happens.
 */
using UnityEngine;

// ####################################################################
// #################### Region: ShakeWhenCharging ######################
// ####################################################################

#region Region: ShakeWhenCharging
public sealed class ShakeOnDust : MonoBehaviour
{
    [SerializeField] private float shakeStrength = 1.0f;
    [SerializeField] private float shakeDuration = 1.0f;

    [SerializeField] private ObjectShaker plattformShaker;

    private void OnEnable()
    {
        var player = PlayerInfo.GetPlayer();

        if (player != null)
        {
            // The remaining arguments are fixed here rather than set in the inspector.
            player.cameraController.ShakeCamera(shakeStrength, shakeDuration, true, true, true, 0.3f);
        }
    }
}
#endregion
