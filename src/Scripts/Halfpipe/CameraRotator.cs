/*
 * Positions, tilts and zooms the halfpipe camera from a 0–1 height ratio that HalfpipeController
 * passes every frame.
 */
using UnityEngine;

public sealed class CameraRotator : MonoBehaviour
{
  [SerializeField] private new Camera camera;
  [SerializeField] private Transform follow;
  [SerializeField] private bool strongerLookAtEnd = true;

  [System.Serializable]
  private struct Settings
  {
    [Range(-90f, 90f)] public float rotation;
    [Range(0f, 180f)] public float fov;
    [Range(0f, 1f)] public float horizontalOffset;
  }

  [SerializeField] private Settings lowSettings;
  [SerializeField] private Settings highSettings;
  [SerializeField, Range(0f, 1f)] float minRatio;

  public void UpdateCamera(float heightRatio)
  {
    var camPosition = Vector3.up * follow.position.y;
    // Uses the raw ratio to blend from the point on the world Y axis at the target's height toward
    // the target itself.
    transform.position = Vector3.Lerp(camPosition, follow.position, Mathf.Lerp(lowSettings.horizontalOffset, highSettings.horizontalOffset, heightRatio));
    // Ratios up to minRatio map to 0 and the rest stretch to 0–1: minRatio 0.2 and ratio 0.6 give
    // 0.5, and squaring gives 0.25.
    if (heightRatio <= minRatio) {
      heightRatio = 0;
    }
    else {
      heightRatio = (heightRatio - minRatio) / (1 - minRatio);
    }
    if (strongerLookAtEnd) {
      heightRatio *= heightRatio;
    }
    transform.localRotation = Quaternion.Euler(Mathf.Lerp(lowSettings.rotation, highSettings.rotation, heightRatio), 0, 0);

    camera.fieldOfView = Mathf.Lerp(lowSettings.fov, highSettings.fov, heightRatio);
    camera.transform.LookAt(follow.position);
  }
}
