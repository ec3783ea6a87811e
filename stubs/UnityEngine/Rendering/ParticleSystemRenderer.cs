// Stand-in for UnityEngine's ParticleSystemRenderer (a Renderer; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
