/*
 * Each physics step, copies the wheel collider's world pose onto the visual wheel model, then
 * turns the model by a fixed Euler offset.
 */
using UnityEngine;

[RequireComponent(typeof(WheelCollider))]
public sealed class WheelColliderTransformCopier : MonoBehaviour
{
    [SerializeField] private GameObject wheelModel;
    private WheelCollider wheelCollider;
    [SerializeField] private Vector3 localRotOffset;

    private void Awake()
    {
        wheelCollider = GetComponent<WheelCollider>();
    }

    private void FixedUpdate()
    {
        if(wheelModel && wheelCollider)
        {
            Vector3 pos;
            Quaternion quat;
            wheelCollider.GetWorldPose(out pos, out quat);
            wheelModel.transform.rotation = quat;
            // This is applied after the pose, so the offset turns the model about its own axes.
            wheelModel.transform.localRotation *= Quaternion.Euler(localRotOffset);
            wheelModel.transform.position = pos;
        }
    }
}
