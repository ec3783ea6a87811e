/*
 * Hands a region's camera settings to the Player whose collider enters this trigger, but only when
 * that Player holds none yet, so the first region entered keeps its settings.
 */
using UnityEngine;

// ####################################################################
// #################### Region: Collider für Cutscenes ################
// ####################################################################

#region Region: Collider für Cutscenes 
public sealed class CameraSetter : MonoBehaviour
{
    [SerializeField] private PlayerCameraSettings data;

    private void OnTriggerEnter(Collider col)
    {
        // Trigger messages can still reach a disabled component, so this check keeps a disabled
        // setter from assigning.
        if (!isActiveAndEnabled)
        {
            return;
        }

        var player = col.GetComponent<Player>();

        if (!player)
        {
            return;
        }

        if (player.regionCameraSettings)
        {
            return;
        }

        player.regionCameraSettings = data;
    }
}
#endregion
