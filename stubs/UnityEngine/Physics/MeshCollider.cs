// Stand-in for UnityEngine's MeshCollider (bounds: the unit cube through the transform, no mesh data): written from the callers in src/.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
    }
}
