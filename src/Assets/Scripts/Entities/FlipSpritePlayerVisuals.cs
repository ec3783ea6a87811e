/*
 * Drives a flip-sprite player look from PlayerVisuals callbacks. Each state callback sets the
 * target and isWalk flags and plays the matching clip from animationInfo through FlipSprites.
 * Charge and blink are written to the material's shader values by RefreshBrightness, which also
 * runs when FlipSprites changes material. Idle uses a single coroutine that cycles between normal
 * and special idles and can start a bee mode, where the player's cursor is parked beside the
 * sprite.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Billboard), typeof(FlipSprites))]
public sealed class FlipSpritePlayerVisuals : PlayerVisuals
{
    [SerializeField]
    private float defaultIdleDuration = 10.0f;
    [SerializeField]
    private float specialIdleDuration = 2.0f;
    [SerializeField, Range(0.0f, 1.0f)]
    private float minRunSpeedFactor = 0.5f;
    [SerializeField, Range(0.0f, 1.0f)]
    private float beeProbability = 0.5f;
    [SerializeField]
    private float colorSpeed = 1.0f;
    public PlayerAnimationInfo animationInfo;
    private Billboard billboard;
    [HideInInspector]
    public FlipSprites flipSprites;
    [SerializeField]
    private ParticleSystem charged;
    private ParticleSystem.EmissionModule chargedEmission;
    private static readonly Vector3 climbingOffset = new Vector3(0.0f, 0.0f, 0.25f);
    /// <summary>
    /// While true, RefreshBrightness leaves the material's values unchanged; only OnApply and
    /// OnTarget set it.
    /// </summary>
    private bool target;
    /// <summary>
    /// Only true after OnWalk, so UpdateRunSpeed has no effect in other states.
    /// </summary>
    private bool isWalk;
    private float charge;
    private bool blink;
    /// <summary>
    /// Zero until bee mode first sets it, and it keeps its last sign after that.
    /// </summary>
    private Vector3 cursorSpawnOffset;
    
    private Coroutine doingIdle;
    /// <summary>
    /// Holds the player whose cursor bee mode hid, so OnStopIdle can show it again.
    /// </summary>
    private Player beeIdlePlayer;

    public void SwitchAnimationInfo(PlayerAnimationInfo newAnimationInfo)
    {
        // Finds the clip that is playing in the old info and plays the same one from the new info,
        // so an outfit change keeps the state. Single clips are matched by settings first, then
        // clip sets, then context clips by index. If nothing matches, only the info is swapped.
        if (flipSprites.animationSettings == animationInfo.climbing)
            flipSprites.Animate(newAnimationInfo.climbing, true);
        else if (flipSprites.animationSettings == animationInfo.scan)
            flipSprites.Animate(newAnimationInfo.scan, true);
        else if (flipSprites.animationSettings == animationInfo.apply)
            flipSprites.Animate(newAnimationInfo.apply, true);
        else if (flipSprites.animationSettings == animationInfo.target)
            flipSprites.Animate(newAnimationInfo.target, true);
        else if (flipSprites.animationSettings == animationInfo.damage)
            flipSprites.Animate(newAnimationInfo.damage, true);
        else if (flipSprites.animationSettings == animationInfo.spin)
            flipSprites.Animate(newAnimationInfo.spin, true);
        else if (flipSprites.animationSettings == animationInfo.swim)
            flipSprites.Animate(newAnimationInfo.swim, true);
        else if (flipSprites.animationSet == animationInfo.idleAnimationSet)
            flipSprites.Animate(newAnimationInfo.idleAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.specialIdleAnimationSet)
            flipSprites.Animate(newAnimationInfo.specialIdleAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.customIdleAnimationSet)
            flipSprites.Animate(newAnimationInfo.customIdleAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.walkAnimationSet)
            flipSprites.Animate(newAnimationInfo.walkAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.fallAnimationSet)
            flipSprites.Animate(newAnimationInfo.fallAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.attackAnimationSet)
            flipSprites.Animate(newAnimationInfo.attackAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.stunAnimationSet)
            flipSprites.Animate(newAnimationInfo.stunAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.stompStartAnimationSet)
            flipSprites.Animate(newAnimationInfo.stompStartAnimationSet, false);
        else if (flipSprites.animationSet == animationInfo.stompEndAnimationSet)
            flipSprites.Animate(newAnimationInfo.stompEndAnimationSet, false);
        else if (flipSprites.animationSet == animationInfo.flyAnimationSet)
            flipSprites.Animate(newAnimationInfo.flyAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.grindAnimationSet)
            flipSprites.Animate(newAnimationInfo.grindAnimationSet, true);
        else if (flipSprites.animationSet == animationInfo.brakeAnimationSet)
            flipSprites.Animate(newAnimationInfo.brakeAnimationSet, true);
        else
        {
            for (int i = 0; i < animationInfo.contextSpecific.Length; i++)
            {
                if (flipSprites.animationSettings == animationInfo.contextSpecific[i])
                {
                    flipSprites.Animate(newAnimationInfo.contextSpecific[i], true);
                    break;
                }
            }
        }

        animationInfo = newAnimationInfo;
    }

    private void Awake()
    {
        billboard = GetComponent<Billboard>();
        flipSprites = GetComponent<FlipSprites>();
        // Reapplies the shader values each time FlipSprites changes material.
        flipSprites.onChangeMaterial = RefreshBrightness;
        if (charged)
            chargedEmission = charged.emission;
    }

    private void Start()
    {
        // Flipping is applied to the parent transform rather than to this object.
        flipSprites.flipTransform = transform.parent;
    }

    public sealed override void OnDamage()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.damage, true);
    }

    public sealed override void OnStun()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.stunAnimationSet, true);
    }
    public sealed override void OnFly()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.flyAnimationSet, true);
    }
    public sealed override void OnStomp()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.stompStartAnimationSet, false);
    }
    public sealed override void OnSit()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.stompEndAnimationSet, false);
    }

    public sealed override void OnPunch()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.attackAnimationSet, true);
    }
    public sealed override void OnSpin()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.spin, true);
    }
    public sealed override void OnClimb()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.climbing, true);
    }

    public sealed override void OnApply()
    {
        target = true;
        isWalk = false;
        flipSprites.Animate(animationInfo.apply, true);
    }
    
    public sealed override void OnScan()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.scan, true);
    }
    public sealed override void OnTarget()
    {
        target = true;
        isWalk = false;
        flipSprites.Animate(animationInfo.target, true);
    }

    public sealed override void OnFall()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.fallAnimationSet, true);
    }

    public sealed override void OnGrind()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.grindAnimationSet, true);
    }

    public sealed override void OnWalk()
    {
        target = false;
        isWalk = true;
        
        flipSprites.Animate(animationInfo.walkAnimationSet, true);
    }

    public sealed override void OnBrake()
    {
        target = false;
        isWalk = false;
        flipSprites.Animate(animationInfo.brakeAnimationSet, true);
    }

    public sealed override void OnSwim()
    {
        target = false;
        isWalk = false;
        // Without a swim material, the current animation keeps playing.
        if (animationInfo.swim.material)
            flipSprites.Animate(animationInfo.swim, true);
    }

    /// <summary>
    /// Braking is allowed only when a brake clip set is assigned.
    /// </summary>
    public override bool canBrake => animationInfo.brakeAnimationSet;

    public sealed override void SetCharge(float charge)
    {
        this.charge = charge;
        RefreshBrightness();
    }
    public sealed override void SetBlink(bool blink)
    {
        this.blink = blink;
        RefreshBrightness();
    }

    private static Color GetColor(float colorSpeed)
    {
        // Steps through six hue segments in 1/colorSpeed seconds. With colorSpeed 1 at time 2.25,
        // the fraction is 0.25, so i is 1.5, halfway from yellow to green.
        float i = Time.time * colorSpeed % 1.0f * 6.0f;
        if (i < 1.0f)
            return Color.Lerp(Color.red, Color.yellow, i);
        if (i < 2.0f)
            return Color.Lerp(Color.yellow, Color.green, i - 1.0f);
        if (i < 3.0f)
            return Color.Lerp(Color.green, Color.cyan, i - 2.0f);
        if (i < 4.0f)
            return Color.Lerp(Color.cyan, Color.blue, i - 3.0f);
        if (i < 5.0f)
            return Color.Lerp(Color.blue, Color.magenta, i - 4.0f);
        return Color.Lerp(Color.magenta, Color.red, i - 5.0f);
    }
    private void RefreshBrightness()
    {
        if (target)
            return;
        
        Material material = flipSprites.renderer.material;

        // Blink overrides charge, and the particle rates keep their last values while it lasts.
        if (blink)
        {
            material.SetFloat(ShaderID.noRegion.contrast, -1.0f);
            material.SetFloat(ShaderID.noRegion.emission, 0.5f);
            material.SetFloat(ShaderID.noRegion.saturation, 0.0f);
            material.SetColor(ShaderID.noRegion.tint, Color.white);
            return;
        }
        
        if (charged)
        {
            // Particles scale with charge, for example charge 0.5 gives 5 per second and 10 per
            // unit moved.
            chargedEmission.rateOverTime = charge * 10.0f;
            chargedEmission.rateOverDistance = charge * 20.0f;
        }
            
        if (charge == 0.0f)
        {
            material.SetFloat(ShaderID.noRegion.contrast, 0.0f);
            material.SetFloat(ShaderID.noRegion.emission, 0.0f);
            material.SetFloat(ShaderID.noRegion.saturation, 0.0f);
            material.SetColor(ShaderID.noRegion.tint, Color.white);
            return;
        }
    
        // With charge 1 this gives contrast -0.5, emission 2, saturation -0.5 and a full rainbow
        // tint. The hue is sampled only when this method runs.
        material.SetFloat(ShaderID.noRegion.contrast, -charge / 2.0f);
        material.SetFloat(ShaderID.noRegion.emission, charge * 2.0f);
        material.SetFloat(ShaderID.noRegion.saturation, -charge / 2.0f);
        material.SetColor(ShaderID.noRegion.tint, Color.Lerp(Color.white, GetColor(colorSpeed), charge));
    }
    public sealed override void OnStartIdle(Player player)
    {
        target = false;
        isWalk = false;
        // Without a player, or with no special idle or bee chance, the plain idle plays once with
        // no coroutine.
        if (player && specialIdleDuration > 0.0f && beeProbability > 0.0f)
        {
            StartCoroutineIdle(SwitchingIdle(player));
            return;
        }
        flipSprites.Animate(animationInfo.idleAnimationSet, true);
    }

    public sealed override void OnStopIdle()
    {
        // The hidden cursor is restored before the coroutine stops, because stopping it skips the
        // restore inside SwitchingIdle.
        if (beeIdlePlayer)
        {
            beeIdlePlayer.cursor.gameObject.SetActive(true);
            beeIdlePlayer.cursor.Untarget();
            beeIdlePlayer = null;
        }
        if (doingIdle == null)
            return;
        StopCoroutine(doingIdle);
        doingIdle = null;
    }

    public sealed override void UpdateRunSpeed(float runSpeedRatio)
    {
        if (!isWalk)
            return;
        // Maps the ratio from 0..1 to minRunSpeedFactor..1, for example 0.5 and 0.4 give 0.7.
        flipSprites.speedFactor = minRunSpeedFactor + (1.0f - minRunSpeedFactor) * runSpeedRatio;
    }

    public sealed override void UpdateClimbEffects(float speedFactor)
    {
        flipSprites.speedFactor = speedFactor;
    }

    public sealed override void OnStartClimbing(Vector3 climbNormal)
    {
        // The billboard is turned off so it stays facing into the wall, and is moved 0.25 along
        // local z.
        billboard.enabled = false;
        billboard.transform.forward = -climbNormal;
        billboard.transform.localPosition = climbingOffset;
    }

    public sealed override void OnStopClimbing()
    {
        billboard.enabled = true;
        billboard.transform.localPosition = Vector3.zero;
    }

    public sealed override Vector3 CursorSpawnPosition()
    {
        // Gives the spot beside the sprite that matches the last bee mode side, or the object's
        // own position before any bee mode.
        return transform.position -
               transform.rotation * cursorSpawnOffset;
    }

    public void StartCoroutineIdle(IEnumerator idle)
    {
        // Stops any previous idle coroutine so only one runs at a time.
        if (doingIdle != null)
            StopCoroutine(doingIdle);
        doingIdle = StartCoroutine(idle);
    }

    private void SetMirror(bool enable)
    {
        Utilities.SetBool(flipSprites.renderer.material, ShaderID.mirror, enable);
    }

    private IEnumerator StartBeeMode(Player player)
    {
        cursorSpawnOffset = new Vector3(0.4f, 0.2f, 0.0f);
        Transform target = flipSprites.transform;
        // The two candidate spots sit on opposite sides of the sprite. Mirroring is chosen when
        // the cursor is nearer the plus side; otherwise the offset is negated.
        Vector3 originalPos = target.position - target.rotation * cursorSpawnOffset;
        Vector3 mirroredPos = target.position + target.rotation * cursorSpawnOffset;
        bool mirrored = (player.cursor.transform.position - originalPos).magnitude > (player.cursor.transform.position - mirroredPos).magnitude;
        if (!mirrored)
            cursorSpawnOffset *= -1.0f;
        // Waits for the cursor's TargetingIdle routine to finish before it checks whether bee mode
        // can go ahead.
        yield return player.cursor.TargetingIdle(player, target, cursorSpawnOffset);
        PlayerInfo.Data data = PlayerInfo.GetPlayer(player);
        // If player data is missing or the crosshair has become active, the cursor is released and
        // bee mode ends.
        if (data == null || data.crossHair.isActiveAndEnabled)
        {
            player.cursor.Untarget();
            yield break;
        }
        player.cursor.gameObject.SetActive(false);
        beeIdlePlayer = player;
        flipSprites.Animate(animationInfo.customIdleAnimationSet, true);
        SetMirror(mirrored);
    }

    private IEnumerator SwitchingIdle(Player player)
    {
        // The waiters are made once and reused on every loop.
        WaitForSeconds defaultIdleWaiter = new WaitForSeconds(defaultIdleDuration);
        WaitForSeconds specialIdleWaiter = specialIdleDuration > 0.0f ? new WaitForSeconds(specialIdleDuration) : null;
        PlayerInfo.Data data = PlayerInfo.GetPlayer(player);
        // Bee eligibility is checked once, when the coroutine starts.
        bool allowBeeMode = player.cursor && !PlayerInfo.cursorHidden && !Inventory.essence && data != null && !data.crossHair.isActiveAndEnabled;
        while (true)
        {
            flipSprites.Animate(animationInfo.idleAnimationSet, true);
            
            // Each cycle rolls bee mode again. With 10 and 2 second durations, one cycle lasts 12
            // seconds, plus the time bee mode takes to start.
            bool beeMode = allowBeeMode && Random.Range(0.0f, 1.0f) < beeProbability;

            if (beeMode)
                yield return StartBeeMode(player);

            yield return defaultIdleWaiter;
            
            if (beeMode)
            {
                player.cursor.gameObject.SetActive(true);
                beeIdlePlayer = null;
                // Shows the cursor again, 0.4 to the left of the sprite and 0.2 above it, before
                // releasing it.
                player.cursor.transform.position = transform.position - flipSprites.transform.right * 0.4f + transform.up * 0.2f;
                player.cursor.Untarget();
            }
            
            if (specialIdleWaiter == null) 
                continue;
            
            flipSprites.Animate(animationInfo.specialIdleAnimationSet, true);
            yield return specialIdleWaiter;
        }
    }

    public sealed override void PlayContextual(uint index)
    {
        // Resets the speed so a walk-scaled rate does not carry over. index must be in range of
        // contextSpecific.
        flipSprites.speedFactor = 1.0f;
        AnimationSettings animation = animationInfo.contextSpecific[index];
        flipSprites.Animate(animation, true);
    }
}
