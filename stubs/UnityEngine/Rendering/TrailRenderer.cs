// Stand-in for UnityEngine's TrailRenderer (holds its settings; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }
}
