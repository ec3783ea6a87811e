/*
 * Serializable float interval; the one-value constructor makes it fixed, and random draws anew on
 * every read.
 */
using System;

[Serializable]
public struct FloatRange
{
    public float min;
    public float max;

    public FloatRange(float value)
    {
        min = value;
        max = value;
    }

    public float random => UnityEngine.Random.Range(min, max);
}
