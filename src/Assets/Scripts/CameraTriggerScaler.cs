/*
 * When a collider with a CameraTrigger in its parent chain enters and its isCameraView equals
 * useCameraView, that trigger's camera is scaled by scale, and leaving reverts it. Start puts this
 * object on the CameraTriggerable layer.
 */
using UnityEngine;

public sealed class CameraTriggerScaler : MonoBehaviour
{
    public float scale = 100;
    public uint useCameraView = 0;

	void Start()
	{
        Utilities.SetLayer(gameObject, "CameraTriggerable", true);
	}

    void OnTriggerEnter(Collider col)
    {
        var cameraTriggerable = col.GetComponentInParent<CameraTrigger>();
        if (cameraTriggerable && useCameraView == cameraTriggerable.isCameraView)
        {
            cameraTriggerable.cameraTrigger.Scale(scale);
        }
    }

    void OnTriggerExit(Collider col)
    {
        var cameraTriggerable = col.GetComponentInParent<CameraTrigger>();
        if (cameraTriggerable && useCameraView == cameraTriggerable.isCameraView)
        {
            cameraTriggerable.cameraTrigger.RevertScale();
        }
    }
}
