// Stand-in for UnityEngine's RenderSettings (the scene's skybox material; nothing rendered): written from the callers in src/.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
