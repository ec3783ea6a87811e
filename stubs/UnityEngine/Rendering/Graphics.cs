// Stand-in for UnityEngine's Graphics (Blit copies pixels by sampling; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null)
            {
                return;
            }
            for (int y = 0; y < dest.pixelHeight; y++)
            {
                for (int x = 0; x < dest.pixelWidth; x++)
                {
                    Color c = source == null
                        ? new Color(0f, 0f, 0f, 0f)
                        : source.Sample((x + 0.5f) / dest.pixelWidth, (y + 0.5f) / dest.pixelHeight);
                    dest.pixels[y * dest.pixelWidth + x] = dest.Store(c);
                }
            }
        }
    }
}
