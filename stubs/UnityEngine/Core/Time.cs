// Stand-in for UnityEngine.Time (frame and fixed-step clocks driven by EngineHost.Step): written from the callers in src/.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue;
        internal static double fixedTimeValue;
        internal static double unscaledTimeValue;
        internal static float deltaTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static float timeScaleValue = 1f;
        internal static float fixedDeltaTimeValue = 0.02f;
        internal static int frameCountValue;
        internal static bool inFixedStep;

        internal static void Reset()
        {
            timeValue = 0;
            fixedTimeValue = 0;
            unscaledTimeValue = 0;
            deltaTimeValue = 0f;
            unscaledDeltaTimeValue = 0f;
            timeScaleValue = 1f;
            fixedDeltaTimeValue = 0.02f;
            frameCountValue = 0;
            inFixedStep = false;
        }

        internal static double timeExact => inFixedStep ? fixedTimeValue : timeValue;

        internal static double realtimeSinceStartupExact => unscaledTimeValue;

        public static float time => (float)timeExact;

        public static float deltaTime => inFixedStep ? fixedDeltaTimeValue : deltaTimeValue;

        public static float fixedTime => (float)fixedTimeValue;

        public static float unscaledTime => (float)unscaledTimeValue;

        public static float unscaledDeltaTime => unscaledDeltaTimeValue;

        public static int frameCount => frameCountValue;

        public static float fixedDeltaTime
        {
            get => fixedDeltaTimeValue;
            set => fixedDeltaTimeValue = Math.Max(value, 0.0001f);
        }

        public static float timeScale
        {
            get => timeScaleValue;
            // Unity also rejects values above 100, but this stub accepts any non-negative value.
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale can't be negative");
                    return;
                }
                timeScaleValue = value;
            }
        }
    }
}
