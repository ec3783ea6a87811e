using UnityEngine;

/// <summary>
/// Turns the object around its parent's up axis so that it looks along the main camera's view.
/// </summary>
public sealed class Billboard : MonoBehaviour
{
    private void LateUpdate()
    {
        Camera camera = Camera.main;
        if (!camera)
            return;

        Vector3 up = transform.parent ? transform.parent.up : Vector3.up;
        Vector3 forward = Vector3.ProjectOnPlane(camera.transform.forward, up);
        if (forward.sqrMagnitude < 0.000001f)
            return;

        transform.rotation = Quaternion.LookRotation(forward, up);
    }
}
