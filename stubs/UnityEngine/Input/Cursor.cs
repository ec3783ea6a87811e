// Stand-in for UnityEngine's Cursor and CursorLockMode (state only, no pointer): written from the callers in src/.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }
}
