// Stand-in for UnityEngine's TextureFormat and FilterMode enums: written from the callers in src/.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }
}
