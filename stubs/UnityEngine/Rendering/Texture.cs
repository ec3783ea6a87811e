// Stand-in for UnityEngine's Texture (size, filter mode and a pixel store that the texture types share; nothing on a GPU): written from the callers in src/.
namespace UnityEngine
{
    public class Texture : Object
    {
        // Pixels row by row from the bottom-left corner, as Unity addresses them.
        internal Color[] pixels = new Color[0];
        internal int pixelWidth;
        internal int pixelHeight;
        internal bool repeatWrap;

        protected Texture()
        {
        }

        public int width => pixelWidth;

        public int height => pixelHeight;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        internal void Allocate(int width, int height)
        {
            pixelWidth = width < 0 ? 0 : width;
            pixelHeight = height < 0 ? 0 : height;
            pixels = new Color[pixelWidth * pixelHeight];
        }

        internal virtual Color Store(Color color) => color;

        internal Color Texel(int x, int y)
        {
            if (pixelWidth == 0 || pixelHeight == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            x = Wrap(x, pixelWidth);
            y = Wrap(y, pixelHeight);
            return pixels[y * pixelWidth + x];
        }

        // Samples at normalized coordinates the way the texture's filter mode reads it.
        internal Color Sample(float u, float v)
        {
            if (pixelWidth == 0 || pixelHeight == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            float x = u * pixelWidth - 0.5f;
            float y = v * pixelHeight - 0.5f;
            if (filterMode == FilterMode.Point)
            {
                return Texel(Mathf.FloorToInt(x + 0.5f), Mathf.FloorToInt(y + 0.5f));
            }
            int x0 = Mathf.FloorToInt(x);
            int y0 = Mathf.FloorToInt(y);
            float tx = x - x0;
            float ty = y - y0;
            Color bottom = Mix(Texel(x0, y0), Texel(x0 + 1, y0), tx);
            Color top = Mix(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), tx);
            return Mix(bottom, top, ty);
        }

        private static Color Mix(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        private int Wrap(int i, int size)
        {
            if (repeatWrap)
            {
                int m = i % size;
                return m < 0 ? m + size : m;
            }
            return i < 0 ? 0 : (i >= size ? size - 1 : i);
        }

        // 8 bits a channel, as the byte formats hold them.
        internal static Color Quantize(Color c)
        {
            return new Color(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        }

        private static float Byte(float f) => Mathf.Round(Mathf.Clamp01(f) * 255f) / 255f;
    }
}
