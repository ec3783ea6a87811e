// Stand-in for UnityEngine's Mesh (vertices, submesh triangles and blend-shape frames held and combined; nothing drawn): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] vertexData = new Vector3[0];
        private List<int[]> subMeshes = new List<int[]>();
        private List<BlendShape> blendShapes = new List<BlendShape>();

        private sealed class BlendShape
        {
            public string name;
            public List<Vector3[]> frames = new List<Vector3[]>();
        }

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get => (Vector3[])vertexData.Clone();
            set => vertexData = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public int vertexCount => vertexData.Length;

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count < value)
                {
                    subMeshes.Add(new int[0]);
                }
                if (value >= 0 && subMeshes.Count > value)
                {
                    subMeshes.RemoveRange(value, subMeshes.Count - value);
                }
            }
        }

        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

        public int blendShapeCount => blendShapes.Count;

        // Fills deltaVertices with the frame's vertex offsets; normals and tangents are not kept.
        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            Vector3[] frame = blendShapes[shapeIndex].frames[frameIndex];
            if (deltaVertices != null)
            {
                System.Array.Copy(frame, deltaVertices, System.Math.Min(frame.Length, deltaVertices.Length));
            }
        }

        // Merges submesh 0 of every instance, its vertices moved by the instance's matrix, into one submesh.
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            foreach (CombineInstance instance in combine)
            {
                Mesh mesh = instance.mesh;
                if (mesh == null)
                {
                    continue;
                }
                int offset = verts.Count;
                foreach (Vector3 v in mesh.vertexData)
                {
                    verts.Add(instance.transform.MultiplyPoint3x4(v));
                }
                if (mesh.subMeshes.Count > 0)
                {
                    foreach (int index in mesh.subMeshes[0])
                    {
                        tris.Add(index + offset);
                    }
                }
            }
            vertexData = verts.ToArray();
            subMeshes = new List<int[]> { tris.ToArray() };
            blendShapes = new List<BlendShape>();
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.vertexData = (Vector3[])vertexData.Clone();
            foreach (int[] tris in subMeshes)
            {
                copy.subMeshes.Add((int[])tris.Clone());
            }
            foreach (BlendShape shape in blendShapes)
            {
                BlendShape shapeCopy = new BlendShape { name = shape.name };
                shapeCopy.frames.AddRange(shape.frames);
                copy.blendShapes.Add(shapeCopy);
            }
            return copy;
        }

        // The box around the vertices in the mesh's own space.
        internal void LocalBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            for (int i = 0; i < vertexData.Length; i++)
            {
                Vector3 v = vertexData[i];
                if (i == 0)
                {
                    min = max = v;
                    continue;
                }
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }
}
