// Stand-in for UnityEngine.Playables' PlayableDirector, PlayableAsset, PlayableBinding, PlayState and DirectorWrapMode (a director that plays its asset over frames for the asset's duration): written from the callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2
    }

    public struct PlayableBinding
    {
        public Object sourceObject { get; set; }
    }

    public class PlayableAsset : ScriptableObject
    {
        // Unity derives the duration from the asset's tracks; here the host sets it as the asset would hold it.
        public double duration { get; set; }

        // The tracks' outputs; the stand-in holds no tracks.
        public IEnumerable<PlayableBinding> outputs => Array.Empty<PlayableBinding>();
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;
        [SerializeField] private DirectorWrapMode m_WrapMode = DirectorWrapMode.None;
        [SerializeField] private double m_InitialTime;

        private readonly Dictionary<Object, Object> genericBindings = new Dictionary<Object, Object>();

        public event Action<PlayableDirector> played;

        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set => m_PlayableAsset = value;
        }

        public double initialTime
        {
            get => m_InitialTime;
            set => m_InitialTime = value;
        }

        public double time { get; set; }

        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0d;

        public PlayState state { get; private set; }

        public void Play()
        {
            if (m_PlayableAsset == null || state == PlayState.Playing)
            {
                return;
            }
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Stop()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            state = PlayState.Paused;
            time = m_InitialTime;
            stopped?.Invoke(this);
        }

        public Object GetGenericBinding(Object key)
        {
            return key != null && genericBindings.TryGetValue(key, out Object value) ? value : null;
        }

        // One frame of the director: time runs on; at the end it holds, loops or stops, by extrapolationMode.
        internal void Advance(float deltaTime)
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            time += deltaTime;
            double end = duration;
            if (time < end)
            {
                return;
            }
            switch (m_WrapMode)
            {
                case DirectorWrapMode.Loop:
                    time = end > 0d ? time % end : 0d;
                    break;
                case DirectorWrapMode.Hold:
                    time = end;
                    break;
                default:
                    Stop();
                    break;
            }
        }

        private void Update()
        {
            Advance(Time.deltaTime);
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
