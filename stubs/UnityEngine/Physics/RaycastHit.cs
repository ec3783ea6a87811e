// Stand-in for UnityEngine's RaycastHit (filled by the plain bounds queries in Physics): written from the callers in src/.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
        public int triangleIndex { get; internal set; }

        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }
}
