// Stand-in for UnityEngine's ParticleSystem (play state over Time.time and module settings that write through to the system; no particles simulated): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private enum State
        {
            Stopped,
            Playing,
            Paused
        }

        private State state = State.Stopped;
        private float playhead;
        private float syncTime;
        private Particle[] held = new Particle[0];

        // Main module values (Unity's defaults for a new system).
        private MinMaxCurve mainStartSize = 1f;
        private MinMaxGradient mainStartColor = Color.white;
        private MinMaxCurve mainStartLifetime = 5f;
        private float mainDuration = 5f;
        private bool mainLoop = true;
        private int mainMaxParticles = 1000;

        // Emission module values.
        private bool emissionEnabled = true;
        private MinMaxCurve emissionRateOverTime = 10f;
        private MinMaxCurve emissionRateOverDistance = 0f;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        // Playing from Play until Stop or Pause; a system that does not loop ends once its duration and its particles' lifetime have passed.
        public bool isPlaying
        {
            get
            {
                Advance();
                return state == State.Playing;
            }
        }

        // The playback position in seconds within the duration.
        public float time
        {
            get
            {
                Advance();
                if (mainLoop && mainDuration > 0f)
                {
                    return playhead % mainDuration;
                }
                return Mathf.Min(playhead, mainDuration);
            }
            set
            {
                Advance();
                playhead = Mathf.Max(0f, value);
            }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.PlaySelf();
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.Advance();
                system.state = State.Stopped;
                system.playhead = 0f;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.Advance();
                if (system.state == State.Playing)
                {
                    system.state = State.Paused;
                }
            }
        }

        // Copies the held particles into the array; returns how many were copied.
        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(held.Length, particles.Length);
            System.Array.Copy(held, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            int count = System.Math.Max(0, System.Math.Min(size, System.Math.Min(particles.Length, mainMaxParticles)));
            held = new Particle[count];
            System.Array.Copy(particles, held, count);
        }

        private void PlaySelf()
        {
            Advance();
            if (state == State.Stopped)
            {
                playhead = 0f;
            }
            state = State.Playing;
            syncTime = Time.time;
        }

        private IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        private void Advance()
        {
            float now = Time.time;
            if (state == State.Playing)
            {
                playhead += Mathf.Max(0f, now - syncTime);
                // A system that does not loop counts as done here once its duration plus its
                // constant start lifetime has passed, whatever particles it holds; Unity stops it
                // only after its emitted particles have all died.
                if (!mainLoop && playhead >= mainDuration + mainStartLifetime.constant)
                {
                    state = State.Stopped;
                    playhead = 0f;
                }
            }
            syncTime = now;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startSize
            {
                get => system.mainStartSize;
                set => system.mainStartSize = value;
            }

            public MinMaxGradient startColor
            {
                get => system.mainStartColor;
                set => system.mainStartColor = value;
            }

            public int maxParticles
            {
                get => system.mainMaxParticles;
                set
                {
                    system.mainMaxParticles = System.Math.Max(0, value);
                    if (system.held.Length > system.mainMaxParticles)
                    {
                        System.Array.Resize(ref system.held, system.mainMaxParticles);
                    }
                }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => system.emissionRateOverTime;
                set => system.emissionRateOverTime = value;
            }

            public MinMaxCurve rateOverDistance
            {
                get => system.emissionRateOverDistance;
                set => system.emissionRateOverDistance = value;
            }
        }

        /// <summary>
        /// Only the constant mode exists here; Unity's MinMaxCurve also has a mode, curves and a
        /// pair of min and max constants.
        /// </summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>
        /// Only a single color exists here; Unity's MinMaxGradient also has gradient modes.
        /// </summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>
        /// Only velocity exists here; Unity's Particle also carries position, lifetime, size, color
        /// and more.
        /// </summary>
        public struct Particle
        {
            public Vector3 velocity { get; set; }
        }
    }
}
