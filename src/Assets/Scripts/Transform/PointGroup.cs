/*
 * Answers nearest-point queries over an ordered line of points, given either as transforms or as
 * fixed positions. Make wraps an array in one of two readonly structs without copying it.
 * Transforms treats consecutive points as segments: it projects the query onto each one through
 * the shared Progress helper and keeps the closest, which also yields a flow velocity. Positions
 * ignores order, finds the two nearest points and a blend ratio between them. Empty or null arrays
 * give neutral results instead of throwing.
 */
using UnityEngine;

/// <summary>
/// Nearest-point queries over a line of points (transforms or positions).
/// </summary>
public static class PointGroup {
    public static Transforms Make(Transform[] points) => new Transforms(points);

    public static Positions Make(Vector3[] points) => new Positions(points);

    /// <summary>
    /// Reads each transform's position at query time, so moving points are tracked.
    /// </summary>
    public readonly struct Transforms {
        private readonly Transform[] points;

        public Transforms(Transform[] points) {
            this.points = points;
        }

        /// <summary>The segment of the line nearest to position, and how far along it (0 to 1) the nearest point lies.</summary>
        public (Transform from, Transform to, float progress) ComputeNearestPoints(Vector3 position) {
            // With no segment to project on, the caller gets null transforms and zero progress.
            if (points == null || points.Length == 0) {
                return (null, null, 0f);
            }
            if (points.Length == 1) {
                return (points[0], points[0], 0f);
            }

            int bestIndex = 0;
            float bestProgress = 0f;
            float bestDistance = float.PositiveInfinity;
            // Checks every segment from one point to the next; the strict comparison keeps the
            // earlier segment on equal distances.
            for (int index = 0; index < points.Length - 1; index++) {
                Vector3 from = points[index].position;
                Vector3 to = points[index + 1].position;
                float progress = Progress(from, to, position);
                // Squared distance to the projected point is enough for comparing and avoids a
                // square root.
                float distance = (Vector3.Lerp(from, to, progress) - position).sqrMagnitude;
                if (distance < bestDistance) {
                    bestDistance = distance;
                    bestIndex = index;
                    bestProgress = progress;
                }
            }
            // bestIndex + 1 stays in range because the loop stops one short of the last point.
            return (points[bestIndex], points[bestIndex + 1], bestProgress);
        }

        /// <summary>Velocity of the flow along the line at position: the points are one second of flow apart.</summary>
        public Vector3 ComputePointVelocity(Vector3 position) {
            var (from, to, _) = ComputeNearestPoints(position);
            // Unity's bool conversion also catches a destroyed transform, giving zero velocity.
            if (!from || !to) {
                return Vector3.zero;
            }
            // The segment vector itself is the velocity, since its ends are one second of flow
            // apart; progress along it plays no part.
            return to.position - from.position;
        }
    }

    public readonly struct Positions {
        private readonly Vector3[] points;

        public Positions(Vector3[] points) {
            this.points = points;
        }

        /// <summary>The two points nearest to position, and the ratio for lerping from the closest to the second closest.</summary>
        public (int closest, int secondClosest, float ratio) ComputeNearestIndices(Vector3 position) {
            if (points == null || points.Length == 0) {
                return (-1, -1, 0f);
            }

            // Both slots start at index 0 with infinite distance, so the first point always
            // becomes the closest.
            int closest = 0;
            int secondClosest = 0;
            float closestDistance = float.PositiveInfinity;
            float secondDistance = float.PositiveInfinity;
            for (int index = 0; index < points.Length; index++) {
                float distance = Vector3.Distance(points[index], position);
                // A new closest point pushes the old closest down into second place, keeping the
                // two sorted.
                if (distance < closestDistance) {
                    secondClosest = closest;
                    secondDistance = closestDistance;
                    closest = index;
                    closestDistance = distance;
                }
                else if (distance < secondDistance) {
                    secondClosest = index;
                    secondDistance = distance;
                }
            }

            // A single point has no second neighbour; secondDistance would still be infinite here.
            if (points.Length == 1) {
                return (closest, closest, 0f);
            }
            // The ratio is the closest distance's share of both; distances 1 and 3 give 0.25, so
            // the blend stays near the closest. Two points both at distance zero give 0.
            float total = closestDistance + secondDistance;
            return (closest, secondClosest, total > 0f ? closestDistance / total : 0f);
        }
    }

    /// <summary>
    /// Projects position onto the segment as a fraction of its length: from (0,0,0) to (2,0,0) with
    /// position (1,5,0) gives 2 / 4 = 0.5, and (3,0,0) gives 1.5, clamped to 1. A zero-length
    /// segment returns 0.
    /// </summary>
    private static float Progress(Vector3 from, Vector3 to, Vector3 position) {
        Vector3 segment = to - from;
        float length = segment.sqrMagnitude;
        if (length <= 0f) {
            return 0f;
        }
        return Mathf.Clamp01(Vector3.Dot(position - from, segment) / length);
    }
}
