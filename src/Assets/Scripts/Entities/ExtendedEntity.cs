/*
 * Base entity with physical hit responses. Damage is the only entry point: it filters the hit,
 * knocks the target away from the attacker, recoils the attacker, then runs OnDamage for blinking
 * and debris. Forces go to the DynamicBody when there is one, and each entity has its own
 * knockback cooldown.
 */
using System.Collections;
using UnityEngine;

public abstract class ExtendedEntity : Entity
{
    public GameObject[] contents;
    public Vector2 knockbackAsAttacked = Vector2.one;
    public Vector2 knockbackAsAttacker = Vector2.one;
    [SerializeField]
    protected DebrisEffect.SpawnCounts hitCounts = new DebrisEffect.SpawnCounts(1, 2);
    [Range(-2, 2)]
    public sbyte robustness;
    public float rotationalKnockbackAsAttacked;
    public float rotationalKnockbackAsAttacker;
    public bool disableKnockbackForAttacker;
    protected DebrisEffect debrisEffect;
    public bool disableAttackedColor = true;
    private bool blinking;
    public DynamicBody body { get; set; }
    /// <summary>
    /// This hides Entity.Awake, so base.Awake is called to cache the transform, and InitEntity runs
    /// only after body and debrisEffect are cached.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        body = GetComponent<DynamicBody>();
        debrisEffect = GetComponent<DebrisEffect>();
        InitEntity();
    }
    protected virtual void InitEntity(){ }
    public float lastKnockTime { get; set; }
    /// <summary>
    /// Reads as ready rather than in progress: if an entity was knocked at fixedTime 3.0, it can be
    /// knocked again from 3.5.
    /// </summary>
    public bool knockbackActive => Time.fixedTime >= lastKnockTime + 0.5f;

    private IEnumerator Blinking()
    {
        blinking = true;
        yield return PlayerUtilities.AttackedColor(this);
        blinking = false;
    }

    protected void TryBlink()
    {
        // Only one blink runs at a time, and blinking is cleared when
        // PlayerUtilities.AttackedColor finishes.
        if (!disableAttackedColor && !blinking)
            StartCoroutine(Blinking());
    }

    protected virtual void OnDamage(Entity attacker, Attacker.Data data)
    {
        TryBlink();

        if (attacker && debrisEffect)
            debrisEffect.SpawnObjects(attacker ? attacker.transform : null, hitCounts);
    }

    public virtual void OnBallEnter(BallInfo ball)
    {
        Destroy(ball.gameObject);
    }

    public Vector3 Push(Entity attacker, Attacker.Data data)
    {
        // With no attacker the direction is zero, but the cooldown is still applied and reset.
        Vector3 knockDir = attacker ? (_myTransform.position - attacker.transform.position).normalized : Vector3.zero;

        if (knockbackActive)
        {
            // Each Vector2 multiplier is scaled component-wise by the hit's knockback before
            // Utilities.ComputeKnockback uses it.
            Push(Utilities.ComputeKnockback(knockDir, knockbackAsAttacked * data.knockback, _myTransform.up));
            Turn(Utilities.ComputeDirectionalRotation(knockDir, rotationalKnockbackAsAttacked * data.directionalRotation, _myTransform.up));
            lastKnockTime = Time.fixedTime;
        }

        return knockDir;
    }

    public sealed override void Damage(Entity attacker, Attacker.Data data)
    {
        // Attackers that report canAttack false cause no effect at all.
        if (attacker is ExtendedEntity extendedEntity && !extendedEntity.canAttack)
            return;
        
        if (robustness > data.hardness)
            return;
        
        Vector3 knockDir = Push(attacker, data);

        // The victim's disableKnockbackForAttacker decides whether the attacker recoils, in the
        // opposite direction, using the attacker's own multipliers and cooldown.
        if (!disableKnockbackForAttacker && attacker is ExtendedEntity extendedAttacker && extendedAttacker.knockbackActive)
        {
            extendedAttacker.Push(Utilities.ComputeKnockback(-knockDir, extendedAttacker.knockbackAsAttacker * data.knockback, attacker.transform.up));
            extendedAttacker.Turn(Utilities.ComputeDirectionalRotation(-knockDir, extendedAttacker.rotationalKnockbackAsAttacker * data.directionalRotation, attacker.transform.up));
            extendedAttacker.lastKnockTime = Time.fixedTime;
        }
            
        OnDamage(attacker, data);
    }

    public void DropLoot()
    {
        foreach (GameObject prefab in contents)
            Instantiate(prefab, _myTransform.position, Quaternion.identity);
    }

    public static void Push(Player player, Vector3 force) => player.Push(force);

    public virtual void Push(Vector3 force)
    {
        if (body)
            body.Accelerate(force);
    }

    public virtual void Turn(Vector3 force)
    {
        if (body)
            body.Boost(force);
    }

    public void PushForward(Vector2 slice)
    {
        // slice.x pushes along forward and slice.y along up.
        Push(slice.x * _myTransform.forward + slice.y * _myTransform.up);
    }

    protected virtual bool canAttack => true;
}
