// Stand-in for UnityEngine.UI's RawImage (texture and uv rectangle as state): written from the callers in src/.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
