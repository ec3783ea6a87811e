// Stand-in for UnityEngine's AudioListener (the global pause, with the paused time counted for the sources; nothing heard): written from the callers in src/.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        private static readonly object gate = new object();
        private static bool paused;
        private static float pausedSince;
        private static float pausedBefore;

        public static bool pause
        {
            get => paused;
            set
            {
                lock (gate)
                {
                    if (value == paused)
                    {
                        return;
                    }
                    float now = Time.unscaledTime;
                    if (value)
                    {
                        pausedSince = now;
                    }
                    else
                    {
                        pausedBefore += Mathf.Max(0f, now - pausedSince);
                    }
                    paused = value;
                }
            }
        }

        // Seconds spent paused up to now, on the clock the sources play by.
        internal static float PausedTotal(float now)
        {
            lock (gate)
            {
                return pausedBefore + (paused ? Mathf.Max(0f, now - pausedSince) : 0f);
            }
        }
    }
}
