// Stand-in for UnityEngine's Collider (plain physics: a world-space AABB from its shape and transform): written from the callers in src/.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// These bounds come from the shape and transform even when the collider is disabled or its
        /// object is inactive. Unity instead reports an empty bounding box in those cases.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                GetWorldBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Collider()
        {
            Physics.Register(this);
        }

        internal bool isLive => enabled && gameObject != null && gameObject.activeInHierarchy;

        /// <summary>
        /// A subclass without an override, such as MeshCollider, gets a unit cube centred on its
        /// transform. Unity uses the collider's real shape, which for a MeshCollider is its mesh.
        /// </summary>
        internal virtual void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            TransformedBox(Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), out min, out max);
        }

        internal void TransformedBox(Vector3 localCenter, Vector3 halfSize, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 c = t.TransformPoint(localCenter);
            Vector3 ax = t.TransformPoint(localCenter + new Vector3(halfSize.x, 0f, 0f)) - c;
            Vector3 ay = t.TransformPoint(localCenter + new Vector3(0f, halfSize.y, 0f)) - c;
            Vector3 az = t.TransformPoint(localCenter + new Vector3(0f, 0f, halfSize.z)) - c;
            var e = new Vector3(
                System.Math.Abs(ax.x) + System.Math.Abs(ay.x) + System.Math.Abs(az.x),
                System.Math.Abs(ax.y) + System.Math.Abs(ay.y) + System.Math.Abs(az.y),
                System.Math.Abs(ax.z) + System.Math.Abs(ay.z) + System.Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }

        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
        }

        internal bool IgnoresCollisionWith(Collider other)
        {
            return Physics.AreIgnored(this, other);
        }
    }
}
