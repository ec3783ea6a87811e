// Stand-in for UnityEngine's CapsuleCollider (center/radius/height/direction, bounds through the transform): written from the callers in src/.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            int axis = direction < 0 || direction > 2 ? 1 : direction;
            Vector3 s = t.lossyScale;
            float axisScale = System.Math.Abs(s[axis]);
            float sideScale = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != axis)
                {
                    sideScale = System.Math.Max(sideScale, System.Math.Abs(s[i]));
                }
            }
            float r = System.Math.Abs(radius) * sideScale;
            float half = System.Math.Max(System.Math.Abs(height) * axisScale * 0.5f, r);
            var localAxis = Vector3.zero;
            localAxis[axis] = 1f;
            Vector3 dir = t.rotation * localAxis;
            Vector3 c = t.TransformPoint(center);
            Vector3 p1 = c + dir * (half - r);
            Vector3 p2 = c - dir * (half - r);
            var e = new Vector3(r, r, r);
            min = Vector3.Min(p1, p2) - e;
            max = Vector3.Max(p1, p2) + e;
        }
    }
}
