// Stand-in for UnityEngine.Screen (the size of a headless 1920x1080 display): written from the callers in the stand-ins (Camera).
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, where Unity reports the real window size.
        /// </summary>
        public static int width { get; internal set; } = 1920;

        public static int height { get; internal set; } = 1080;
    }
}
