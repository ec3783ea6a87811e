// Stand-in for UnityEngine's AudioSource (settings and a playhead: playing from Play until the clip's length, scaled by pitch, has passed on the unscaled clock, unless looping; nothing heard): written from the callers in src/.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip currentClip;
        private float currentPitch = 1f;
        private bool looping;
        private bool playing;
        private float delayLeft;
        private float playhead;
        private List<float> oneShotsLeft = new List<float>();
        private float syncTime;
        private float syncPaused;

        public float volume { get; set; } = 1f;

        public bool mute { get; set; }

        public float spatialBlend { get; set; }

        public float minDistance { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        public float reverbZoneMix { get; set; } = 1f;

        public float dopplerLevel { get; set; } = 1f;

        public float spread { get; set; }

        public bool ignoreListenerPause { get; set; }

        public bool playOnAwake { get; set; } = true;

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioClip clip
        {
            get => currentClip;
            set
            {
                Advance();
                currentClip = value;
            }
        }

        public float pitch
        {
            get => currentPitch;
            set
            {
                Advance();
                currentPitch = value;
            }
        }

        public bool loop
        {
            get => looping;
            set
            {
                Advance();
                looping = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return playing || oneShotsLeft.Count > 0;
            }
        }

        // The playhead in seconds of the clip.
        public float time
        {
            get
            {
                Advance();
                return playhead;
            }
            set
            {
                Advance();
                float length = currentClip != null ? currentClip.length : 0f;
                playhead = Mathf.Clamp(value, 0f, length);
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            Advance();
            if (currentClip == null)
            {
                return;
            }
            playing = true;
            delayLeft = Mathf.Max(0f, delay);
            playhead = currentPitch < 0f ? currentClip.length : 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// The volumeScale argument is ignored here, while in Unity it scales the one-shot's volume
        /// relative to the source's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Advance();
            if (clip == null)
            {
                return;
            }
            oneShotsLeft = new List<float>(oneShotsLeft) { clip.length };
        }

        public void Stop()
        {
            Advance();
            playing = false;
            delayLeft = 0f;
            playhead = 0f;
            oneShotsLeft = new List<float>();
        }

        private void OnEnable()
        {
            if (playOnAwake && currentClip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        // Moves the playhead and the one-shots on by the unscaled time passed since the last look,
        // less the time the listener was paused (unless this source ignores that pause).
        private void Advance()
        {
            float now = Time.unscaledTime;
            float pausedNow = AudioListener.PausedTotal(now);
            float passed = Mathf.Max(0f, now - syncTime);
            if (!ignoreListenerPause)
            {
                passed = Mathf.Max(0f, passed - Mathf.Max(0f, pausedNow - syncPaused));
            }
            syncTime = now;
            syncPaused = pausedNow;
            if (passed <= 0f)
            {
                return;
            }
            float speed = Mathf.Abs(currentPitch);
            if (oneShotsLeft.Count > 0)
            {
                List<float> left = new List<float>();
                foreach (float seconds in oneShotsLeft)
                {
                    if (seconds - passed * speed > 0f)
                    {
                        left.Add(seconds - passed * speed);
                    }
                }
                oneShotsLeft = left;
            }
            if (!playing)
            {
                return;
            }
            float played = passed;
            if (delayLeft > 0f)
            {
                float waited = Mathf.Min(delayLeft, played);
                delayLeft -= waited;
                played -= waited;
            }
            float length = currentClip != null ? currentClip.length : 0f;
            if (length <= 0f)
            {
                playing = false;
                playhead = 0f;
                return;
            }
            playhead += played * currentPitch;
            if (looping)
            {
                playhead %= length;
                if (playhead < 0f)
                {
                    playhead += length;
                }
            }
            else if (playhead >= length || playhead < 0f)
            {
                playing = false;
                playhead = 0f;
            }
        }
    }
}
