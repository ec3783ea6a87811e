// Stand-in for UnityEngine's SphereCollider (center/radius, bounds through the transform): written from the callers in src/.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = System.Math.Abs(radius) * MaxScale();
            var e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }
    }
}
