/*
 * Serializable pair linking a frame number to a sound set.
 */
using System;

[Serializable]
public struct AudioFrame
{
    public int frame;
    public SoundSet sound;
}
