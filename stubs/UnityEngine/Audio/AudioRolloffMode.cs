// Stand-in for UnityEngine's AudioRolloffMode enum: written from the callers in src/.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0
    }
}
