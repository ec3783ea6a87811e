// Stand-in for UnityEngine's PhysicMaterial and PhysicMaterialCombine (bounciness used by the plain contact response): written from the callers in src/.
namespace UnityEngine
{
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Minimum = 2,
        Multiply = 1,
        Maximum = 3
    }

    /// <summary>
    /// This stub carries only bounciness and has no dynamicFriction or staticFriction values.
    /// Unity's PhysicMaterial has both and combines them by frictionCombine.
    /// </summary>
    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }

        public PhysicMaterial()
        {
        }

        internal static float CombineBounce(PhysicMaterial a, PhysicMaterial b)
        {
            float ba = a != null ? a.bounciness : 0f;
            float bb = b != null ? b.bounciness : 0f;
            var ma = a != null ? a.bounceCombine : PhysicMaterialCombine.Average;
            var mb = b != null ? b.bounceCombine : PhysicMaterialCombine.Average;
            switch (Priority(ma) >= Priority(mb) ? ma : mb)
            {
                case PhysicMaterialCombine.Minimum:
                    return System.Math.Min(ba, bb);
                case PhysicMaterialCombine.Maximum:
                    return System.Math.Max(ba, bb);
                case PhysicMaterialCombine.Multiply:
                    return ba * bb;
                default:
                    return (ba + bb) * 0.5f;
            }
        }

        private static int Priority(PhysicMaterialCombine mode)
        {
            switch (mode)
            {
                case PhysicMaterialCombine.Minimum:
                    return 1;
                case PhysicMaterialCombine.Multiply:
                    return 2;
                case PhysicMaterialCombine.Maximum:
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
