// Stand-in for UnityEngine's Texture2D (pixels that are set are read back; nothing uploaded): written from the callers in src/.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private readonly TextureFormat format;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            repeatWrap = true;
            Allocate(width, height);
        }

        internal override Color Store(Color color)
        {
            Color stored = Quantize(color);
            if (format == TextureFormat.RGB24)
            {
                stored.a = 1f;
            }
            return stored;
        }

        public Color GetPixel(int x, int y) => Texel(x, y);

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= pixelWidth || y >= pixelHeight)
            {
                return;
            }
            pixels[y * pixelWidth + x] = Store(color);
        }

        // Copies the rectangle of the active render texture to (destX, destY) of this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                return;
            }
            int x0 = Mathf.RoundToInt(source.x);
            int y0 = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width);
            int h = Mathf.RoundToInt(source.height);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x;
                    int sy = y0 + y;
                    if (sx < 0 || sy < 0 || sx >= from.pixelWidth || sy >= from.pixelHeight)
                    {
                        continue;
                    }
                    SetPixel(destX + x, destY + y, from.pixels[sy * from.pixelWidth + sx]);
                }
            }
        }

        // The pixels live on this side only, so there is nothing to upload.
        public void Apply()
        {
        }
    }
}
