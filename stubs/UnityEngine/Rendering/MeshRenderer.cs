// Stand-in for UnityEngine's MeshRenderer (a Renderer; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
