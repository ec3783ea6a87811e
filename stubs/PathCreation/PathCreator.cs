// Stand-in for PathCreation's PathCreator (holds a polyline path in its object's space; the host sets the points): written from the callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public class PathCreator : MonoBehaviour
    {
        [SerializeField] private List<Vector3> points = new List<Vector3>();
        [SerializeField] private bool isClosedLoop;

        private VertexPath vertexPath;

        public event Action pathUpdated;

        public VertexPath path
        {
            get
            {
                if (vertexPath == null)
                    vertexPath = new VertexPath(points, isClosedLoop, transform);
                return vertexPath;
            }
        }

        public void SetPoints(IEnumerable<Vector3> localPoints, bool closed)
        {
            points = new List<Vector3>(localPoints);
            isClosedLoop = closed;
            vertexPath = new VertexPath(points, isClosedLoop, transform);
            pathUpdated?.Invoke();
        }
    }
}
