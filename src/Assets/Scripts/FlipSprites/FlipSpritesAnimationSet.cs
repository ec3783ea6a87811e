/*
 * Asset describing a directional sprite animation: one material and scale for each of five view
 * directions, plus frame range, speed, overall scale, audio frames and mirroring thresholds.
 * FlipSprites reads it and calls GetMaterial with the direction it computed from the camera angle.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character/Animation Set")]
public sealed class FlipSpritesAnimationSet : ScriptableObject
{
    [System.Serializable]
    public enum Index
    {
        /// <summary>
        /// None marks playback without a directional set.
        /// </summary>
        None,
        Front,
        SideFront,
        Side,
        SideBack,
        Back,
    }

    [SerializeField]
    private Material front;
    [SerializeField]
    private Material sideFront;
    [SerializeField]
    private Material side;
    [SerializeField]
    private Material sideBack;
    [SerializeField]
    private Material back;

    public IntRange range;

    public float scale = 1f;

    public AudioFrame[] audioFrames;

    /// <summary>
    /// Both thresholds are compared in FlipSprites against the camera angle to decide which side is
    /// drawn mirrored.
    /// </summary>
    [Range(-22.5f, +22.5f)]
    public float mirrorAngleFront = 22.5f;
    [Range(-22.5f, +22.5f)]
    public float mirrorAngleBack = 22.5f;
    public bool mirror;

    [SerializeField]
    private float frontScale = 1;
    [SerializeField]
    private float sideFrontScale = 1;
    [SerializeField]
    private float sideScale = 1;
    [SerializeField]
    private float sideBackScale = 1;
    [SerializeField]
    private float backScale = 1;

    /// <summary>
    /// Passes through the whole range per second, not frames per second.
    /// </summary>
    public float speed = 1;

    public (Material, float) GetMaterial(Index index)
    {
        // None or any value outside the five directions yields no material and unit scale.
        return index switch
        {
            Index.Front => (front, frontScale),
            Index.SideFront => (sideFront, sideFrontScale),
            Index.Side => (side, sideScale),
            Index.SideBack => (sideBack, sideBackScale),
            Index.Back => (back, backScale),
            _ => (null, 1f),
        };
    }
}
