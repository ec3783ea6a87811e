// Stand-in for UnityEngine.Audio's AudioMixer (exposed parameters set are read back, and the snapshot last transitioned to; nothing mixed): written for the game's volume settings (VolumeSetter, which src/ calls but does not contain).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal AudioMixerSnapshot currentSnapshot;

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
