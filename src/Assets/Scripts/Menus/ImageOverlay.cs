/*
 * Keeps a UI element at the screen position of a world transform each frame, using the main
 * camera. The element destroys its own object once that transform is gone, and it does nothing
 * while no camera exists.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform), typeof(CanvasGroup))]
public sealed class ImageOverlay : MonoBehaviour {
    [SerializeField] private Transform worldTransform = null;

    private RectTransform rectTransform = null;
    private CanvasGroup canvasGroup = null;

    private void Awake() {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update() {
        if(!worldTransform) {
            Destroy(gameObject);
            return;
        }
        Camera camera = PlayerInfo.mainCamera;
        if(!camera) {
            return;
        }
        Vector3 camPos = camera.transform.position;
        Vector3 ownPos = worldTransform.position;
        // A non-positive dot product means the point is not in front of the camera, where
        // WorldToScreenPoint would still return a position, so the element is hidden instead.
        canvasGroup.alpha = Vector3.Dot(ownPos - camPos, camera.transform.forward) > 0f ? 1f : 0f;
        rectTransform.position = camera.WorldToScreenPoint(ownPos);
    }
}
