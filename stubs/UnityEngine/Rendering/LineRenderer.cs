// Stand-in for UnityEngine's LineRenderer (holds its points; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        // A new LineRenderer has two points, as in Unity.
        private Vector3[] points = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points = (Vector3[])points.Clone();
            points[index] = position;
        }
    }
}
