// Stand-in for UnityEngine.Audio's AudioMixerSnapshot (TransitionTo makes it its mixer's current snapshot; nothing mixed): written from the callers in src/.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
            {
                audioMixer.currentSnapshot = this;
            }
        }
    }
}
