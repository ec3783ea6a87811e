/*
 * Serializable settings for one animation clip, covering material, audio frames, range and speed.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class AnimationSettings
{
    public Material material;
    public AudioFrame[] audioFrames;
    public IntRange range;
    public float speed = 1.0f;
}
