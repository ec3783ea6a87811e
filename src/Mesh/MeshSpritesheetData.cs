/*
 * Serializable settings read by MeshSpritesheet: seconds per pass, loops per cycle, pause after
 * the loops, and either a frame count or an explicit list of frame indices.
 */
using System;

[Serializable]
public sealed class MeshSpritesheetData {
    public float animationTime = 1;
    public uint loops = 1;
    public float pauseTime;
    public byte count = 4;
    public byte[] indices;

    public MeshSpritesheetData(float animationTime, uint loops, float pauseTime, byte[] indices) {
        this.animationTime = animationTime;
        this.loops = loops;
        this.pauseTime = pauseTime;
        // The index-list constructor zeroes count, so the indices alone decide the frames.
        count = 0;
        this.indices = indices;
    }

    public MeshSpritesheetData(float animationTime, uint loops, float pauseTime, byte count) {
        this.animationTime = animationTime;
        this.loops = loops;
        this.pauseTime = pauseTime;
        this.count = count;
        // The count constructor clears indices, so MeshSpritesheet plays frames 0 to count-1 in
        // order.
        indices = null;
    }
}
