// Stand-in for UnityEngine's BoxCollider (center/size, bounds through the transform): written from the callers in src/.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = size;
            TransformedBox(center, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)) * 0.5f, out min, out max);
        }
    }
}
