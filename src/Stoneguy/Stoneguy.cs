/*
 * Controls a playable character made of a head riding on a stack of stones, run by a Hidden,
 * Appear, Idle and Disappear cycle. Appear plays the emerge clip, after which InitStones spawns
 * the stack and height grows to stoneHeight per stone. Jumping while idle with no stones digs back
 * in when canHide is set. Each Update moves height toward the stack height and places every stone
 * in a wobbling column, dropping entries whose objects were destroyed. Attacks enable the spin
 * attack and run chained coroutines that widen, narrow and re-aim the tornado, while damage knocks
 * off every stone and kills only an empty, fully lowered character.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

using Utilities = PlayerUtilities;

using Vector3 = UnityEngine.Vector3;
using Speed = PlayerUtilities.Speed;

public sealed class Stoneguy : AnimatedPlayer
{
    // =========== GLOBAL  ===========
    public enum State
    {
        Hidden,
        Appear,
        Idle,
        Disappear,
    }
    private State _state;
    /// <summary>
    /// Routes state changes through RefreshSpeed. Assigning the current value does nothing, and
    /// writing _state directly skips the refresh.
    /// </summary>
    private State state
    {
        get
        {
            return _state;
        }
        set
        {
            if (_state == value) return;
            _state = value;
            RefreshSpeed();
        }
    }
    [SerializeField] private bool canHide;
    [SerializeField] private GameObject shadow;
    [SerializeField] private GameObject view;

    // =========== STONES ===========
    [SerializeField] private byte count;
    [SerializeField] private byte powerupCount;
    [SerializeField] private float tornadoScaleFactor = 1;

    [SerializeField] private Attacker mouthAttack;
    [SerializeField] private Attacker spinAttack;

    [SerializeField] private GameObject stone;
    [SerializeField] private GameObject powerupStone;

    [SerializeField] private float headOffset;
    [SerializeField] private float stoneHeight; //Height of each stone
    /// <summary>
    /// Number of live stones. Slots from this index up in stones are empty.
    /// </summary>
    [HideInInspector] public byte currentCount;
    [SerializeField] private GameObject rotationContainer;
    [SerializeField] private GameObject spinAttackHitbox;

    [SerializeField] private GameObject stunStars;
    [SerializeField] private GameObject hurtHitBox;

    [SerializeField] private Transform head;
    /// <summary>
    /// Slots 0 to currentCount-1 run from the head downward. Each slot's localOffset lets a stone
    /// slide smoothly into a slot freed by a lost stone.
    /// </summary>
    private StoneInfo[] stones = new StoneInfo[0];

    [SerializeField] private float grownAttackSpeed;
    [SerializeField] private float smallAttackSpeed;

    [SerializeField] private UltEvent onDamage;
    [SerializeField] private UltEvent onAttack;
    [SerializeField] private UltEvent onGrow;
    [SerializeField] private UltEvent onIdle;
    [SerializeField] private UltEvent onAttackShrink;
    [SerializeField] private UltEvent onDeath;

    [SerializeField] private float growSpeed = 1;
    [SerializeField] private float fallSpeed = 1;

    private Coroutine expandCoroutine;
    private Coroutine shrinkCoroutine;
    private Coroutine faceCoroutine;

    [SerializeField] private float grownSpeed = 2;
    [SerializeField] private float smallSpeed = 4;
    [SerializeField] private float sneakSpeed = 1;
    [SerializeField] private float rotateSpeed = 0.25f;
    /// <summary>
    /// Attacking overrides the state, and the stone count picks between the grown and small values.
    /// Only Disappear sets both the move and rotation values to 0.
    /// </summary>
    private void RefreshSpeed()
    {
        float a = 0, r = rotateSpeed;
        if (attacking)
        {
            a = currentCount > 0 ? grownAttackSpeed : smallAttackSpeed; //attackingg!
        }
        else switch (state)
            {
                case State.Appear: a = grownSpeed; break;
                case State.Idle: a = currentCount > 0 ? grownSpeed : smallSpeed; break;
                case State.Hidden: a = sneakSpeed; break;
                default: r = 0; break;
            }
        speed = new Speed(a, 2, r);
    }
    public sealed override OffsetTransform center => new(head);

    /// <summary>
    /// The spin Attacker's enabled flag is the attack flag, so each change to it is followed by
    /// RefreshSpeed.
    /// </summary>
    private bool attacking => spinAttack.enabled;


    private void OnEnable()
    {
        base.OnEnable();
        // Installs OnJumpStart and OnJumpEnd and keeps the returned action. Those handlers call it
        // first, so the earlier jump behaviour still runs.
        derivedJumpAction = SwitchJumpAction(OnJumpStart, OnJumpEnd);
    }

    private Player.ActionCall derivedJumpAction;
    protected sealed override void InitAnimatedPlayer()
    {
        UpdateStonePositions();
        // Starts at the sneaking speed, the value RefreshSpeed gives for Hidden.
        speed = new Speed(sneakSpeed, 2, rotateSpeed);
    }
    void Start()
    {
        mouthAttack.enabled = true;
        spinAttack.enabled = false;
        // A character that cannot hide starts grown: its stones are spawned, height is at full
        // size and the state is Idle, skipping Appear.
        if (!canHide)
        {
            view.SetActive(false);
            shadow.SetActive(true);
            InitStones();
            state = State.Idle;
            height = currentCount * stoneHeight;
            animator.Play("Idle", -1, 0f);
        }
    }

    void Update()
    {
        if (dead) return;
        base.Update();
        float targetHeight = currentCount * stoneHeight;
        AnimatorStateInfo anim = animator.GetCurrentAnimatorStateInfo(0);
        bool animDone = anim.normalizedTime >= 1f;
        switch (_state)
        {
            case State.Hidden:
                // While hidden, "Umsehen" restarts each time the current clip has played twice
                // through.
                if (anim.normalizedTime >= 2)
                {
                    animator.Play("Umsehen", -1, 0);
                }
                break;
            case State.Appear:
                if (anim.IsName("Auftauchen"))
                {
                    if (animDone)
                    {
                        // Stones are spawned only after the emerge clip ends. RefreshSpeed is
                        // called directly because the state does not change here.
                        InitStones();
                        RefreshSpeed();
                        animator.Play("Idle", -1, 0f);
                    }
                }
                else if (anim.IsName("Idle"))
                {
                    if (animDone) animator.Play("Idle", -1, 0f);
                    // If the column is still above its target, for example after losing stones,
                    // growth pauses and the fall logic below lowers it.
                    if (height > targetHeight)
                    {
                        break;
                    }
                    // growSpeed is in units per second: e.g. 3 stones of 0.5 give a target of 1.5,
                    // reached in 1.5 s at growSpeed 1, and the state then becomes Idle.
                    height += Time.deltaTime * growSpeed;
                    if (height >= targetHeight)
                    {
                        height = targetHeight;
                        state = State.Idle;
                    }
                }
                break;
            case State.Idle:
                // Each finished clip ends any spin, including the "Schrei" clip that OnAttackStart
                // starts. It then loops Idle, or alternates the two step clips while moving with
                // no stones.
                if (animDone)
                {
                    spinAttack.enabled = false;
                    RefreshSpeed();
                    mouthAttack.enabled = true;
                    onIdle.Invoke();

                    if (currentCount == 0 && moveInput)
                    {
                        if (!anim.IsName("Schritt_R"))
                        {
                            animator.Play("Schritt_R", -1, 0f);
                        }
                        else
                        {
                            animator.Play("Schritt_L", -1, 0f);
                        }

                    }
                    else
                    {
                        animator.Play("Idle", -1, 0f);
                    }
                }
                break;
            case State.Disappear:
                if (animDone)
                {
                    state = State.Hidden;
                    shadow.SetActive(false);
                    animator.SetInteger("Size", -1);
                }
                break;
        }
        // Lowering applies in every state: after stones are lost, the column drops at fallSpeed
        // and is clamped at the target.
        if (height > targetHeight)
        {
            height -= Time.deltaTime * fallSpeed;
            if (height < targetHeight) height = targetHeight;
        }
        UpdateStonePositions();
        stunStars.SetActive(isStunned);
    }
    public void DamageEffects()
    {
        TryBlink();
        onDamage.Invoke();
    }

    protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
    {
        base.OnDamage(attacker, data);
        DamageEffects();
        OnAttacked();
    }

    private void OnJumpStart()
    {
        if (derivedJumpAction.onStart != null) derivedJumpAction.onStart();
        if (!canHide) return;
        if (_state != State.Idle) return;
        // Digging in is only possible once no stones are left.
        if (currentCount > 0)
        {
            return;
        }
        Disappear();
    }
    private void OnJumpEnd()
    {
        if (derivedJumpAction.onEnd != null) derivedJumpAction.onEnd();
    }
    protected sealed override void OnAttackStart()
    {
        // Ignored during a spin or outside Idle. Running visual coroutines are stopped so only one
        // chain drives the hitbox.
        if (attacking) return;
        if (_state == State.Idle)
        {
            if (expandCoroutine != null) StopCoroutine(expandCoroutine);
            if (shrinkCoroutine != null) StopCoroutine(shrinkCoroutine);
            if (faceCoroutine != null) StopCoroutine(faceCoroutine);

            spinAttack.enabled = true;
            RefreshSpeed();

            animator.Play("Schrei", -1, 0.0f);
            onAttack.Invoke();
            expandCoroutine = StartCoroutine(ExpandAttackVisualisation());
        }
    }
    public void OnAttacked()
    {
        if (dead) return;
        // Stun is called only when isStunned is false.
        if (!isStunned) Stun(1);
        if (currentCount > 0)
        {
            for (int i = 0; i < currentCount; i++)
            {
                if (stones[i].stone)
                {
                    // Each stone is pushed along -forward turned about up by an equal share of a
                    // full turn, times 10, e.g. 0°, 90°, 180° and 270° for 4 stones.
                    // UpdateStonePositions drops a slot only once its object is null or destroyed.
                    stones[i].stone.GetComponentInChildren<Haufenstein>()?.RemoveStone(Quaternion.AngleAxis(i * 360f / currentCount, transform.up) * -transform.forward * 10, Vector3.zero);
                }
            }
            state = State.Idle;
        }
        else
        {
            // With no stones it dies only once height has fallen to exactly 0, the value the clamp
            // in Update sets. Earlier hits only stun.
            if (height == 0)
            {
                mouthAttack.enabled = false;
                spinAttack.enabled = false;
                RefreshSpeed();
                hurtHitBox.SetActive(false);

                if (expandCoroutine != null) StopCoroutine(expandCoroutine);
                if (shrinkCoroutine != null) StopCoroutine(shrinkCoroutine);
                if (faceCoroutine != null) StopCoroutine(faceCoroutine);
                shrinkCoroutine = StartCoroutine(ShrinkAttackVisualisation());

                onDeath.Invoke();
                Kill();
            }
        }
    }

    /// <summary>
    /// The ground is probed farther by the stack height, so the check reaches below the stones.
    /// </summary>
    protected sealed override float groundCheckDistance => defaultGroundCheckDistance + stoneHeight * currentCount;

    private void InitStones()
    {
        stones = new StoneInfo[count];
        for (byte i = 0; i < count; i++)
        {
            GameObject obj = Instantiate(stone, offsetTransform);
            stones[i].stone = obj;
        }
        // Replaces up to powerupCount random slots, never more than count, with power-up stones. A
        // slot whose object name already contains "Powerhaufenstein" is drawn again by repeating
        // the same i.
        for (int i = 0; i < powerupCount; i++)
        {
            if (i >= count) break;
            int idx = Random.Range(0, stones.Length);
            if (stones[idx].stone.name.Contains("Powerhaufenstein"))
            {
                i--;
                continue;
            }
            Entity.Destroy(stones[idx].stone);
            stones[idx].stone = Instantiate(powerupStone, offsetTransform);
        }
        currentCount = count;
    }
    private void RemoveStone(byte emptyIndex)
    {
        // Shifts each slot above the gap down by one and adds stoneHeight to its localOffset, so
        // its drawn offset i*stoneHeight+localOffset is unchanged and it then slides into place.
        // For example, removing slot 0 of 3 moves old slot 1 to slot 0 with offset 0+h = h, where
        // it already was.
        currentCount--;
        for (byte i = emptyIndex; i < currentCount; i++)
        {
            stones[i] = stones[i + 1];
            stones[i].localOffset += stoneHeight;
        }
        // Clears the last slot, which is now unused.
        stones[currentCount].stone = null;
        RefreshSpeed();
    }

    private float height;
    private void UpdateStonePositions()
    {
        spinAttackHitbox.transform.localPosition = Vector3.up * height;
        head.localPosition = Vector3.up * height;
        animator.SetInteger("Size", currentCount);

        // Going from the top index down means RemoveStone only shifts slots already visited, and
        // the slot moved into i is handled in the same step.
        for (int i = currentCount - 1; i >= 0; i--) //Backwards to only need for-loop!
        {
            if (stones[i].stone == null) RemoveStone((byte)i); //If a stone went missing, resolve that
            if (stones[i].localOffset > 0)
            {
                stones[i].localOffset -= Time.deltaTime * fallSpeed;
                if (stones[i].localOffset < 0)
                {
                    stones[i].localOffset = 0;
                }
            }
            if (stones[i].stone != null)
            {
                float offset = i * stoneHeight + stones[i].localOffset; //combine offset and localOffset
                // The phase advances π per second, so each stone circles at radius 0.25 every 2 s
                // and lags the one before it by π/4.
                float sinOffset = Mathf.PI * (Time.time + offset / stoneHeight / 4); //std sin offset
                stones[i].stone.transform.localPosition = transform.up * (height - offset - headOffset) + transform.right * Mathf.Sin(sinOffset) / 4 + transform.forward * Mathf.Cos(sinOffset) / 4;
                // Applies a base tilt of -90° about x and 135° more roll per stone. It then adds a
                // ±5° wobble about an axis turned about transform.up at 720° per second plus 90°
                // per stone.
                stones[i].stone.transform.localRotation = Quaternion.Euler(-90, 0, i * 3 * 45)
                * Quaternion.AngleAxis(Mathf.Sin(sinOffset) * 5, Quaternion.AngleAxis(Time.time * (3 * 2 * 120) + (offset / stoneHeight) * (3 * 2 * 15), transform.up) * Vector3.up);
            }
        }
    }

    public void Appear()
    {
        if (_state != State.Hidden) return;
        state = State.Appear;
        shadow.SetActive(true);
        view.SetActive(false);
        animator.Play("Auftauchen", -1, 0);
        onGrow.Invoke();
    }
    public void Disappear()
    {
        animator.Play("Graben", -1, 0);
        state = State.Disappear;
    }



    IEnumerator ExpandAttackVisualisation()
    {
        // The stack height divided by 1.5 sets the tornado height. For example, 6 stones of height
        // 1 give 4, and a radius of (√4+1)·tornadoScaleFactor = 3 for a factor of 1.
        float currentHeight = currentCount * stoneHeight / 1.5f;

        // The hitbox starts at zero width and originalScale is read from it, so the Lerp grows
        // from nothing.
        spinAttackHitbox.transform.localScale = new Vector3(0f, currentHeight, 0f);
        Vector3 originalScale = spinAttackHitbox.transform.localScale;

        float time = 2f;
        float currentTime = 0f;
        float currentSpeed = 0f;

        float rotationSpeed = 500;

        // Waits one second, then grows for about 2 s.
        yield return new WaitForSeconds(1);

        do
        {
            currentHeight = currentCount * stoneHeight / 1.5f;
            float currentRadius = (Mathf.Sqrt(currentHeight) + 1) * tornadoScaleFactor;
            Vector3 targetScale = new Vector3(currentRadius, currentHeight, currentRadius);
            // The Lerp factor is currentTime·currentSpeed, and currentSpeed rises every frame, so
            // growth speeds up and is clamped at the target once the factor passes 1. This timing
            // depends on frame rate.
            currentSpeed += 0.075f * currentTime;
            spinAttackHitbox.transform.localScale = Vector3.Lerp(originalScale, targetScale, currentTime * currentSpeed);
            // The container spins at 500° per second here and in the shrink.
            rotationContainer.transform.Rotate(Vector3.up, -(Time.deltaTime * rotationSpeed));
            currentTime += Time.deltaTime;
            yield return null;
        }
        while (currentTime <= time);
        // Continues the chain: shrink, then FacePlayer.
        shrinkCoroutine = StartCoroutine(ShrinkAttackVisualisation());
    }
    IEnumerator ShrinkAttackVisualisation()
    {
        Vector3 originalScale = spinAttackHitbox.transform.localScale;

        float currentTime = 0f;
        float currentSpeed = 0f;

        float rotationSpeed = 500;

        do
        {
            // Height keeps following currentCount, so losing stones during an attack lowers the
            // tornado.
            float currentHeight = currentCount * stoneHeight / 1.5f;
            currentSpeed += 0.03f * currentTime;
            Vector3 targetScale = new Vector3(0.01f, currentHeight, 0.01f);
            spinAttackHitbox.transform.localScale = Vector3.Lerp(originalScale, targetScale, currentTime * currentSpeed);
            rotationContainer.transform.Rotate(Vector3.up, -(Time.deltaTime * rotationSpeed));

            currentTime += Time.deltaTime;
            yield return null;
        }
        while (spinAttackHitbox.transform.localScale.x > 0.01f);

        onAttackShrink.Invoke();
        faceCoroutine = StartCoroutine(FacePlayer());
    }

    IEnumerator FacePlayer()
    {
        float faceDuration = 2f;
        float currentTime = 0f;
        while (currentTime < faceDuration)
        {
            currentTime += Time.deltaTime;
            // Blends from the hitbox's rotation to the character's over 2 s, turning the spun
            // container back to face forward.
            rotationContainer.transform.rotation = Quaternion.Lerp(spinAttackHitbox.transform.rotation, transform.rotation, currentTime / faceDuration);
            yield return null;
        }
    }
}
