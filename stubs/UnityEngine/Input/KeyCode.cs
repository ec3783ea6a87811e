// Stand-in for UnityEngine's KeyCode (the keys src/ reads), written from the callers in src/.
namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        L = 108,
        UpArrow = 273,
        DownArrow = 274,
        LeftShift = 304
    }
}
