// Stand-in for UnityEngine's TextureFormat and FilterMode enums: written from the callers in src/.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }
}
