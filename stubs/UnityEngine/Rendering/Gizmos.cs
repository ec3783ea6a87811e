// Stand-in for UnityEngine's Gizmos (the color is kept; the Draw calls draw nothing): written from the callers in src/.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawMesh(Mesh mesh, int submeshIndex, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
