// Stand-in for UnityEngine's SkinnedMeshRenderer (a Renderer; no skinning): written from the callers in src/.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
