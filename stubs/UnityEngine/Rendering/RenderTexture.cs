// Stand-in for UnityEngine's RenderTexture (a pixel store that Graphics.Blit writes and ReadPixels reads): written from the callers in src/.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static RenderTexture activeTexture;

        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height);
        }

        public static RenderTexture active
        {
            get => activeTexture;
            set => activeTexture = value;
        }

        internal override Color Store(Color color) => Quantize(color);
    }
}
