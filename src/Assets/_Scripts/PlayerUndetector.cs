/*
 * Passes trigger exits to the PlayerDetector, which registers itself here in its Awake.
 */
using UnityEngine;

public sealed class PlayerUndetector : MonoBehaviour
{
    public PlayerDetector detector { get; set; }

    private void OnTriggerExit(Collider col)
    {
        detector.UndetectPlayer(col);
    }
}
