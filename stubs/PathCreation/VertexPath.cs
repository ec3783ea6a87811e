// Stand-in for PathCreation's VertexPath (a polyline over local points, queried in world space by distance or time): written from the callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public class VertexPath
    {
        private readonly Vector3[] localPoints;
        private readonly float[] cumulativeLengths;
        private readonly bool isClosedLoop;
        private readonly Transform transform;

        public VertexPath(IEnumerable<Vector3> localPoints, bool isClosedLoop, Transform transform)
        {
            this.transform = transform;
            List<Vector3> distinct = new List<Vector3>();
            foreach (Vector3 point in localPoints)
            {
                if (distinct.Count == 0 || point != distinct[distinct.Count - 1])
                    distinct.Add(point);
            }
            if (isClosedLoop && distinct.Count > 1 && distinct[0] == distinct[distinct.Count - 1])
                distinct.RemoveAt(distinct.Count - 1);
            this.localPoints = distinct.ToArray();
            this.isClosedLoop = isClosedLoop && this.localPoints.Length > 2;

            int vertexCount = this.localPoints.Length + (this.isClosedLoop ? 1 : 0);
            cumulativeLengths = new float[Math.Max(vertexCount, 1)];
            for (int i = 1; i < vertexCount; i++)
                cumulativeLengths[i] = cumulativeLengths[i - 1] + Vector3.Distance(LocalVertex(i - 1), LocalVertex(i));
        }

        public float length => cumulativeLengths[cumulativeLengths.Length - 1];

        private int SegmentCount => Math.Max(cumulativeLengths.Length - 1, 0);

        private Vector3 LocalVertex(int index)
        {
            return localPoints[index % localPoints.Length];
        }

        private Vector3 WorldVertex(int index)
        {
            Vector3 local = LocalVertex(index);
            return transform != null ? transform.TransformPoint(local) : local;
        }

        private Vector3 Origin => transform != null ? transform.position : Vector3.zero;

        public Vector3 GetPointAtDistance(float distance, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (localPoints.Length == 0)
                return Origin;
            if (SegmentCount == 0)
                return WorldVertex(0);
            float d = WrapDistance(distance, endOfPathInstruction);
            int segment = SegmentAt(d, out float fraction);
            return Vector3.Lerp(WorldVertex(segment), WorldVertex(segment + 1), fraction);
        }

        public Vector3 GetDirectionAtDistance(float distance, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (SegmentCount == 0)
                return transform != null ? transform.forward : Vector3.forward;
            float d = WrapDistance(distance, endOfPathInstruction);
            int segment = SegmentAt(d, out float _);
            Vector3 localDirection = (LocalVertex(segment + 1) - LocalVertex(segment)).normalized;
            return transform != null ? transform.rotation * localDirection : localDirection;
        }

        public Quaternion GetRotationAtDistance(float distance, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            Vector3 up = transform != null ? transform.up : Vector3.up;
            // In this stub, up is the transform's up or world up. PathCreation's VertexPath
            // instead takes up from the path's own normals at that distance.
            return Quaternion.LookRotation(GetDirectionAtDistance(distance, endOfPathInstruction), up);
        }

        public float GetClosestDistanceAlongPath(Vector3 worldPoint)
        {
            if (SegmentCount == 0)
                return 0f;
            Vector3 localPoint = transform != null ? transform.InverseTransformPoint(worldPoint) : worldPoint;
            float bestSquared = float.PositiveInfinity;
            float bestDistance = 0f;
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector3 a = LocalVertex(i);
                Vector3 b = LocalVertex(i + 1);
                Vector3 ab = b - a;
                float segmentSquared = Vector3.Dot(ab, ab);
                float fraction = segmentSquared > 0f ? Vector3.Dot(localPoint - a, ab) / segmentSquared : 0f;
                fraction = Math.Clamp(fraction, 0f, 1f);
                Vector3 closest = a + ab * fraction;
                float squared = (localPoint - closest).sqrMagnitude;
                if (squared < bestSquared)
                {
                    bestSquared = squared;
                    bestDistance = fraction >= 1f
                        ? cumulativeLengths[i + 1]
                        : cumulativeLengths[i] + (cumulativeLengths[i + 1] - cumulativeLengths[i]) * fraction;
                }
            }
            return bestDistance;
        }

        public float GetClosestTimeOnPath(Vector3 worldPoint)
        {
            float total = length;
            return total > 0f ? GetClosestDistanceAlongPath(worldPoint) / total : 0f;
        }

        private float WrapDistance(float distance, EndOfPathInstruction endOfPathInstruction)
        {
            float total = length;
            if (total <= 0f)
                return 0f;
            switch (endOfPathInstruction)
            {
                case EndOfPathInstruction.Loop:
                    float looped = distance % total;
                    return looped < 0f ? looped + total : looped;
                case EndOfPathInstruction.Reverse:
                    float cycle = distance % (2f * total);
                    if (cycle < 0f)
                        cycle += 2f * total;
                    return cycle <= total ? cycle : 2f * total - cycle;
                default:
                    return Math.Clamp(distance, 0f, total);
            }
        }

        private int SegmentAt(float distance, out float fraction)
        {
            int segment = Array.BinarySearch(cumulativeLengths, distance);
            if (segment < 0)
                segment = ~segment - 1;
            segment = Math.Clamp(segment, 0, SegmentCount - 1);
            float start = cumulativeLengths[segment];
            float segmentLength = cumulativeLengths[segment + 1] - start;
            fraction = segmentLength > 0f ? Math.Clamp((distance - start) / segmentLength, 0f, 1f) : 0f;
            return segment;
        }
    }
}
