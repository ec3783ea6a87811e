/*
 * Each physics step places this object along a chain of points, at the spot PointGroup picks for a
 * probe position near the main player.
 */
using UnityEngine;

public sealed class TransformInterpolator : MonoBehaviour {
    [SerializeField] Transform[] points = null;
    [SerializeField] Vector3 offset = default;
    [SerializeField] float speedOffset = 0f;
    [SerializeField] byte playerIndex = default;

    void FixedUpdate() {
        Player player = PlayerInfo.GetMainPlayer();

        if (!player) {
            return;
        }

        // The probe adds the rotated offset and velocity times speedOffset: a speed of 4 with
        // speedOffset 0.5 shifts it by 2 units.
        var (fromPoint, toPoint, progress) = PointGroup.Make(points).ComputeNearestPoints(player.transform.position +
            (player.transform.rotation * offset) + (player.body.velocity * speedOffset));

        transform.position = Vector3.Lerp(fromPoint.position, toPoint.position, progress);
        transform.rotation = Quaternion.Slerp(fromPoint.rotation, toPoint.rotation, progress);
    }
}
