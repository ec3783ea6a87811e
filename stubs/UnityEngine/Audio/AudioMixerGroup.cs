// Stand-in for UnityEngine.Audio's AudioMixerGroup (a named group that sources send to; nothing mixed): written from the callers in src/.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
