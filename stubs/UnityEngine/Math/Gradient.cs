// Stand-in for UnityEngine's Gradient (a color ramp a scene assigns, with Unity's default keys, white to white; Evaluate blends the keys linearly): written from the callers in src/.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Here the key arrays are plain fields, so editing one element changes the gradient;
        /// Unity's properties hand out copies instead.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color color = Color.white;
            int c = Segment(colorKeys.Length, i => colorKeys[i].time, time, out float blend);
            if (c >= 0)
            {
                color = Color.Lerp(colorKeys[Mathf.Max(c - 1, 0)].color, colorKeys[c].color, blend);
            }
            int a = Segment(alphaKeys.Length, i => alphaKeys[i].time, time, out blend);
            if (a >= 0)
            {
                color.a = Mathf.Lerp(alphaKeys[Mathf.Max(a - 1, 0)].alpha, alphaKeys[a].alpha, blend);
            }
            return color;
        }

        // The first key at or after time (the last key past the end), with the blend from the key before it; -1 without keys.
        private static int Segment(int count, Func<int, float> timeOf, float time, out float blend)
        {
            blend = 1f;
            for (int i = 0; i < count; i++)
            {
                if (time <= timeOf(i))
                {
                    if (i > 0)
                    {
                        blend = Mathf.InverseLerp(timeOf(i - 1), timeOf(i), time);
                    }
                    return i;
                }
            }
            return count - 1;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
