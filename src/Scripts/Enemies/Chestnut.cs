/*
 * Runs an enemy whose protection is worn in layers: a hat and a shell child object, with a state
 * picked from which of the two are active in the hierarchy. Each hit goes through OnDamage to one
 * handler per state. The Hull, Hat and Shell handlers wear down shellHealth and disable a layer
 * when it cracks. The Naked handler wears down mainHealth and finally kills with a push. After
 * every hit, and in Start and OnEnable, the state is worked out again from the layer objects. The
 * animator bools are synced, and the state setter sets the attack values, the jumpable collider
 * and the speed.
 */
using UltEvents;
using UnityEngine;

public sealed class Chestnut : AnimatedPlayer
{
    /// <summary>
    /// Hashes are computed once, so the animator calls below don't look up strings each time.
    /// </summary>
    private static class Parameters
    {
        public static int hat = Animator.StringToHash("Hat");
        public static int shell = Animator.StringToHash("Shell");
        public static int punched = Animator.StringToHash("Punched");
    }

    /// <summary>
    /// Each state has one UltEvent, fired at the start of its damage handler before any health
    /// changes.
    /// </summary>
    [System.Serializable]
    private struct DamageEvents
    {
        public UltEvent hull;
        public UltEvent shell;
        public UltEvent hat;
        public UltEvent naked;
    }

    public enum State { Unset, Hull, Shell, Hat, Naked }

    /// <summary>
    /// shellHealth is shared by the hat and shell layers, while mainHealth is only used once the
    /// enemy is Naked.
    /// </summary>
    [Range(1, 25)] [SerializeField] private byte shellHealth = 1;
    [Range(1, 25)] [SerializeField] private byte mainHealth = 1;
    [SerializeField] private byte damage = 10;
    [SerializeField] private byte shellDamage = 20;
    [SerializeField] private float centerOffset;
    [SerializeField] private float knockback = 4f;
    [SerializeField] private float shellKnockback = 8f;
    [SerializeField] private Vector2 killKnockback = new Vector2(6f, 6f);
    [SerializeField] private PlayerUtilities.Speed hullSpeed;
    [SerializeField] private PlayerUtilities.Speed shellSpeed;
    [SerializeField] private PlayerUtilities.Speed hatSpeed;
    [SerializeField] private PlayerUtilities.Speed nakedSpeed;
    [SerializeField] private UltEvent onCrack;
    [SerializeField] private UltEvent onDeath;
    [SerializeField] private DamageEvents onDamage;

    /// <summary>
    /// Set in InitAnimatedPlayer from the serialized shellHealth. A hull crack refills shellHealth
    /// from it, so the shell that is then exposed starts at full health.
    /// </summary>
    private byte maxShellHealth;
    [SerializeField] private Transform hat;
    [SerializeField] private Transform shell;
    [SerializeField] private GameObject stunStars;
    [SerializeField] private Attacker attacker;
    [SerializeField] private SphereCollider jumpable;
    [SerializeField] private Attackable attackable;
    /// <summary>
    /// Defaults to Unset, so the first assignment from Start or OnEnable always passes the equality
    /// check and applies a state's settings.
    /// </summary>
    private State _state;

    public sealed override OffsetTransform center => new OffsetTransform(transform, Vector3.up * centerOffset);

    public State state
    {
        get { return _state; }
        set
        {
            // Assigning the current state again does nothing. The recomputation after every hit
            // therefore only reconfigures when a layer has actually changed.
            if (value == _state) return;

            _state = value;
            animator.speed = 1f;

            // Hull, Hat and Shell all hit with shellDamage and shellKnockback, and only Naked uses
            // the base damage and knockback. The jumpable collider is on only in Shell and Naked.
            // Unset matches no case, so nothing is applied for it.
            switch (state)
            {
                case State.Hull:
                    attacker.data.attackDamage = shellDamage;
                    attacker.data.knockback = shellKnockback;
                    if (jumpable) jumpable.enabled = false;
                    speed = hullSpeed;
                    break;
                case State.Hat:
                    attacker.data.attackDamage = shellDamage;
                    attacker.data.knockback = shellKnockback;
                    if (jumpable) jumpable.enabled = false;
                    speed = hatSpeed;
                    break;
                case State.Shell:
                    attacker.data.attackDamage = shellDamage;
                    attacker.data.knockback = shellKnockback;
                    if (jumpable) jumpable.enabled = true;
                    speed = shellSpeed;
                    break;
                case State.Naked:
                    attacker.data.attackDamage = damage;
                    attacker.data.knockback = knockback;
                    if (jumpable) jumpable.enabled = true;
                    disableKnockbackForAttacker = true;
                    speed = nakedSpeed;
                    break;
            }
        }
    }

    public bool isAttackable
    {
        get { return attackable.gameObject.activeSelf; }
        set { attackable.gameObject.SetActive(value); }
    }

    protected sealed override void InitAnimatedPlayer()
    {
        // Records the starting shell health before any damage can lower it.
        maxShellHealth = shellHealth;
    }

    private void Update()
    {
        base.Update();
        // Keeps the stun stars in step with the stun flag on every frame.
        stunStars.SetActive(isStunned);
    }

    private void Start()
    {
        // Both layers present gives Hull, hat only gives Hat, shell only gives Shell, and neither
        // gives Naked. A missing reference counts as an absent layer.
        var hasHat = hat && hat.gameObject.activeInHierarchy;
        var hasShell = shell && shell.gameObject.activeInHierarchy;
        state = hasHat ? (hasShell ? State.Hull : State.Hat) : (hasShell ? State.Shell : State.Naked);

        animator.SetBool(Parameters.hat, hasHat);
        animator.SetBool(Parameters.shell, hasShell);
    }

    private void OnEnable()
    {
        base.OnEnable();

        var hasHat = hat && hat.gameObject.activeInHierarchy;
        var hasShell = shell && shell.gameObject.activeInHierarchy;
        state = hasHat ? (hasShell ? State.Hull : State.Hat) : (hasShell ? State.Shell : State.Naked);

        animator.SetBool(Parameters.hat, hasHat);
        animator.SetBool(Parameters.shell, hasShell);
    }

    protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
    {
        if (dead) return;

        switch (state)
        {
            case State.Hull:
                OnHullDamage(attacker, data);
                break;
            case State.Hat:
                OnHatDamage(attacker, data);
                break;
            case State.Shell:
                OnShellDamage(attacker, data);
                break;
            case State.Naked:
                OnNakedDamage(attacker, data);
                break;
        }

        // The base handler gets the hit with a 0 first value and a false last flag. Hardness,
        // knockback and directional rotation pass through unchanged, while health is tracked by
        // the per-state handlers above.
        base.OnDamage(attacker, new Attacker.Data(0, data.hardness, data.knockback, data.directionalRotation, false));

        // A stun is started only when none is running, so repeated hits don't restart it.
        if (isStunned == false)
        {
            Stun(1f);
        }

        if (dead)
        {
            if (jumpable) jumpable.enabled = false;

            onDeath?.Invoke();
        }

        // Reads the layer objects the handler may just have disabled. For example, a hull crack
        // hides the hat, so the state becomes Shell.
        var hasHat = hat && hat.gameObject.activeInHierarchy;
        var hasShell = shell && shell.gameObject.activeInHierarchy;
        state = hasHat ? (hasShell ? State.Hull : State.Hat) : (hasShell ? State.Shell : State.Naked);

        animator.SetBool(Parameters.hat, hasHat);
        animator.SetBool(Parameters.shell, hasShell);
    }

    private void OnHullDamage(Entity attacker, Attacker.Data data)
    {
        onDamage.hull.Invoke();

        // For example, with shellHealth 5 a hit of 3 leaves 2. The next hit of 3 then cracks the
        // hat (2 <= 3) and refills shellHealth. The subtraction only runs when health exceeds the
        // damage, so the byte never drops below one.
        if (shellHealth <= data.attackDamage)
        {
            hat.gameObject.SetActive(false);
            // Refilled rather than zeroed, because the shell beneath the hat still needs its own
            // health.
            shellHealth = maxShellHealth;

            onCrack?.Invoke();
        }
        else
        {
            shellHealth -= data.attackDamage;
        }
    }

    private void OnHatDamage(Entity attacker, Attacker.Data data)
    {
        onDamage.hat.Invoke();

        if (shellHealth <= data.attackDamage)
        {
            hat.gameObject.SetActive(false);
            shellHealth = 0;

            onCrack?.Invoke();
        }
        else
        {
            shellHealth -= data.attackDamage;
        }
    }

    private void OnShellDamage(Entity attacker, Attacker.Data data)
    {
        onDamage.shell.Invoke();

        if (shellHealth <= data.attackDamage)
        {
            shell.gameObject.SetActive(false);
            shellHealth = 0;

            onCrack?.Invoke();
        }
        else
        {
            shellHealth -= data.attackDamage;
        }
    }

    private void OnNakedDamage(Entity attacker, Attacker.Data data)
    {
        onDamage.naked.Invoke();

        // The push points horizontally away from the attacker plus upward. With the attacker at
        // (0,0,0), this center at (2,1,0) and killKnockback (6,6), it is (6,6,0).
        if (mainHealth <= data.attackDamage)
        {
            mainHealth = 0;
            animator.SetBool(Parameters.punched, true);
            var kb = Vector3.ProjectOnPlane(center.position - attacker.center.position, Vector3.up).normalized * killKnockback.x + Vector3.up * killKnockback.y;
            this.Push(kb);
            Kill();
        }
        else
        {
            mainHealth -= data.attackDamage;
        }
    }

    protected sealed override void StopStun()
    {
        // Overrides the base StopStun without calling it, and only clears the StartAttack bool.
        animator.SetBool("StartAttack", false);
    }
}
