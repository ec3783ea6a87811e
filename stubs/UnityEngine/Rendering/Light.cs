// Stand-in for UnityEngine's Light (holds its settings; nothing lit): written from the callers in src/.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;

        public Color color { get; set; } = Color.white;

        public float shadowStrength { get; set; } = 1f;
    }
}
