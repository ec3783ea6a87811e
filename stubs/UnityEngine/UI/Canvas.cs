// Stand-in for UnityEngine's Canvas (a marker for the root of a UI tree, nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }
}
