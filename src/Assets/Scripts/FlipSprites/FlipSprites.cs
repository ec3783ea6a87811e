/*
 * Drives a sprite-sheet character. It picks a directional material from the camera's horizontal
 * angle around flipTransform, mirrors it, and steps a frame index through a range that it writes
 * to the shader, playing sounds on chosen frames. Animate starts either a direction-aware
 * animation set or a single-material AnimationSettings clip, resetting speed, range and progress.
 * Update advances progress, re-evaluates direction while a set is active, and only pushes frame
 * and sound changes when the frame differs from lastFrame. Release drops the set so Update stops
 * re-evaluating direction.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public sealed class FlipSprites : MonoBehaviour
{
    public Transform flipTransform;
    public Renderer renderer;

    [SerializeField]
    private BaseMovingPlayer movingPlayer;
    [SerializeField]
    private SoundPlayer soundPlayer;

    private Transform _myTransform;
    private Vector3 initialScale;
    
    private bool animationSetChanged;

    /// <summary>
    /// Frames played: start up to start + count - 1.
    /// </summary>
    private IntRange range;

    private bool mirroring;
    /// <summary>
    /// speed is in full passes through the range per second, not frames per second: a speed of 2
    /// plays the whole range in 0.5 s.
    /// </summary>
    private float customSpeed = 1f;
    [HideInInspector]
    public float speedFactor = 1f;
    private float speed => customSpeed * speedFactor;

    private bool repeat = true;
    /// <summary>
    /// Normalized progress in [0, 1) through range; -1 means a non-repeating clip has finished and
    /// holds its last frame.
    /// </summary>
    private float spriteIndex;

    private string previousAudioString;

    public FlipSpritesAnimationSet animationSet { get; private set; }
    public AnimationSettings animationSettings { get; private set; }
    private FlipSpritesAnimationSet.Index animationIndex;
    private FlipSpritesAnimationSet.Index animationIndexPrev;

    [SerializeField]
    private bool handleBillboard;

    public Utilities.Call onChangeMaterial;

    /// <summary>
    /// Set to -1 by both Animate overloads so the first frame is always written and its sounds
    /// fire, even if it matches the previous clip's frame.
    /// </summary>
    private int lastFrame;

    void Awake()
    {
        _myTransform = transform;
        initialScale = _myTransform.localScale;

        if (!flipTransform)
            flipTransform = _myTransform;
        if (!renderer)
            renderer = GetComponent<Renderer>();
    }

    void OnEnable()
    {
        // Forces the next recalculation to reapply material and scale even when direction and
        // mirroring did not change while disabled.
        animationSetChanged = true;
        RecalculateAnimation();
    }

    void SetBillboard(float angle)
    {
        // Up is matched first so the rotation below turns only around flipTransform's up axis.
        _myTransform.up = flipTransform.up;
        var camDir = Quaternion.AngleAxis(-angle, flipTransform.up) * flipTransform.forward;
        Utilities.LookDirection(_myTransform, camDir, flipTransform.up, 180f, false);
    }
    void SetMaterial(Material material)
    {
        renderer.material = material;
        if (onChangeMaterial != null)
            onChangeMaterial();
    }
    float CameraAngle()
    {
        if (PlayerInfo.GetPlayer() == null)
            return 0;
        var camera = PlayerInfo.mainCamera;
        if (!camera)
            return 0;
        // Projects the object-to-camera vector onto the plane normal to flipTransform.up, then
        // measures its signed angle to flipTransform.forward: 0 with the camera in front, ±180
        // behind.
        return Vector3.SignedAngle(Vector3.ProjectOnPlane(camera.transform.position - _myTransform.position, flipTransform.up).normalized, flipTransform.forward, flipTransform.up);
    }

    void RecalculateAnimation()
    {
        if (!animationSet)
            return;

        float signedAngle = CameraAngle();
        var angle = signedAngle;
        // angle is the same direction remapped to 0..360, used only for the back-mirroring test.
        if (angle < 0)
            angle += 360;

        var wasMirrored = mirroring;
        // With both thresholds at 22.5: signed -90 gives true, and signed 90 fails both tests (90
        // < 22.5, 90 > 157.5), giving false; the result is then flipped when animationSet.mirror
        // is set.
        mirroring = (signedAngle < animationSet.mirrorAngleFront || angle > 180f - animationSet.mirrorAngleBack) != animationSet.mirror;
        if (handleBillboard)
            SetBillboard(Mathf.Round(signedAngle / 45) * 45);

        angle = Mathf.Abs(signedAngle) / 22.5f;

        // Maps 0..180 degrees into five directions: signed -100 gives 100 / 22.5 = 4.44, halved
        // 2.22, rounded 2, plus 1 = 3 (Side); 0 gives Front and 180 gives Back.
        animationIndex = (FlipSpritesAnimationSet.Index)((int)Mathf.Round(angle / 2) + 1);
        if (animationSetChanged || animationIndexPrev != animationIndex || mirroring != wasMirrored)
        {
            animationSetChanged = false;
            animationIndexPrev = animationIndex;
            var (mat, scale) = animationSet.GetMaterial(animationIndex);
            SetMaterial(mat);
            // Combines the object's original scale, the per-direction scale and the set-wide
            // scale.
            _myTransform.localScale = initialScale * (scale * animationSet.scale);
        }

        Utilities.SetBool(renderer.material, ShaderID.mirror, !mirroring);
    }

    void Update()
    {
        if (spriteIndex >= 0)
        {
            spriteIndex += Time.deltaTime * speed;
            if (spriteIndex >= 1f)
            {
                // Repeating clips wrap, e.g. 1.1 becomes 0.1; others stop at -1.
                if (repeat)
                    spriteIndex %= 1;
                else
                    spriteIndex = -1;
            }
        }

        // None means a single-material AnimationSettings clip or a released set, so no directional
        // material is chosen.
        if (animationIndex != FlipSpritesAnimationSet.Index.None)
            RecalculateAnimation();
        else
        {
            animationIndexPrev = animationIndex;
            if (handleBillboard && PlayerInfo.GetPlayer() != null)
            {
                // Without a set, the billboard faces the player's camera controller at an
                // unsnapped angle.
                var camDir = Vector3.ProjectOnPlane(PlayerInfo.GetPlayer().cameraController.transform.position - _myTransform.position, flipTransform.up).normalized;
                var angle = Vector3.SignedAngle(camDir, flipTransform.forward, flipTransform.up);
                SetBillboard(angle);
            }
        }

        // With start 4, count 8 and progress 0.5, the frame is 4 + 4 = 8; a finished clip shows 4
        // + 8 - 1 = 11.
        var curIndex = spriteIndex >= 0 ? range.start + (int)(spriteIndex * range.count) : (range.start + range.count - 1);

        if (lastFrame != curIndex)
        {
            lastFrame = curIndex;
            renderer.material.SetInt(ShaderID.noRegion.index, curIndex);
            if (animationSet)
                UpdateAnimationSounds(animationSet.audioFrames, curIndex);
            else if (animationSettings != null && animationSettings.audioFrames != null)
                UpdateAnimationSounds(animationSettings.audioFrames, curIndex);
        }
    }

    public void Animate(FlipSpritesAnimationSet animationSet, bool repeat = true)
    {
        customSpeed = animationSet.speed;
        // Any external speed scaling is cleared each time a new animation starts.
        speedFactor = 1;
        range = animationSet.range;
        spriteIndex = 0;

        // Re-sending the same set restarts playback but does not force a material reapply unless
        // direction or mirroring changes.
        if (animationSet != this.animationSet)
        {
            animationSetChanged = true;
            this.animationSet = animationSet;
        }
        lastFrame = -1;

        this.repeat = repeat;
        RecalculateAnimation();
    }
    public void Animate(AnimationSettings settings, bool repeat = true)
    {
        customSpeed = settings.speed;
        speedFactor = 1;
        range = settings.range;
        spriteIndex = 0;

        animationSet = null;
        _myTransform.localScale = initialScale;
        // Clearing the set and index makes RecalculateAnimation return early and Update take the
        // camera-facing billboard path.
        animationIndex = FlipSpritesAnimationSet.Index.None;
        animationSettings = settings;
        SetMaterial(animationSettings.material);

        renderer.material.SetFloat(ShaderID.noRegion.startTime, Time.time);
        lastFrame = -1;

        this.repeat = repeat;
        RecalculateAnimation();
    }

    public void Release()
    {
        animationSet = null;
        _myTransform.localScale = initialScale;
        animationIndex = FlipSpritesAnimationSet.Index.None;
    }

    private uint lastSound;
    void UpdateAnimationSounds(AudioFrame[] audioFrames, int frame)
    {
        if (!soundPlayer)
            return;

        foreach (var item in audioFrames)
        {
            if (item.frame == frame)
            {
                // An entry with no sound plays the moving player's ground step sound instead;
                // every entry matching the frame plays.
                var sound = item.sound ? item.sound : movingPlayer.RefreshGroundStepSound();
                if (sound)
                    soundPlayer.Play(sound);
            }
        }
    }
}
