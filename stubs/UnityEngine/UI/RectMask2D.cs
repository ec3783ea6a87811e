// Stand-in for UnityEngine.UI's RectMask2D (clip padding as state, no clipping): written from the callers in src/.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : MonoBehaviour
    {
        public Vector4 padding { get; set; }
    }
}
