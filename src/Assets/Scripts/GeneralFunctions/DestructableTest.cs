/// <summary>
/// Breakable entity that ignores hardness. Each hit while attackable fires hit, then either removes
/// lives and spawns hit debris or, when damage reaches the remaining lives, fires death, spawns
/// death debris, places remains under the same parent and drops all contents before destroying its
/// GameObject.
/// </summary>
[UnityEngine.RequireComponent(typeof(Attackable))]
[UnityEngine.RequireComponent(typeof(DebrisEffect))]
public class DestructableTest : Entity {
    #region Fields
    [UnityEngine.Range(1f, 25f)]
    [UnityEngine.SerializeField] protected byte lifes = 1;
    [UnityEngine.SerializeField] private DebrisEffect.SpawnCounts hitCounts = new(1, 2);
    [UnityEngine.SerializeField] private DebrisEffect.SpawnCounts deathCounts = new(2, 4);
    [UnityEngine.SerializeField] private UnityEngine.GameObject remaining;
    [UnityEngine.SerializeField] private UnityEngine.GameObject[] contents;
    private DebrisEffect debrisEffect;
    #pragma warning restore CS0649
    public UltEvents.UltEvent death;
    public UltEvents.UltEvent hit;
    public bool attackable { get; set; } = true;
    #endregion

    #region Methods
    protected void Awake() {
        // Entity's own Awake is called explicitly before DebrisEffect is fetched and the
        // InitDestructible hook runs.
        base.Awake();
        debrisEffect = GetComponent<DebrisEffect>();
        InitDestructible();
    }
    /// <summary>Initializes the destructible. </summary>
    protected virtual void InitDestructible() {}

    public sealed override void Damage(Entity attacker, Attacker.Data data) {
        if (!attackable) return;

        // The attacker may be null or destroyed; the debris then gets no directional push.
        UnityEngine.Transform attackerTransform = attacker ? attacker.transform : null;
        // hit fires on every accepted hit, including the killing one, before death.
        hit.Invoke();

        // Lives must exceed the damage to survive: 3 lives take damage 2 and keep 1, but damage 3
        // destroys.
        if (lifes > data.attackDamage) {
            lifes -= data.attackDamage;
            debrisEffect.SpawnObjects(attackerTransform, hitCounts);
            DamageEffects();
        } else
            Destroy(attackerTransform);
    }

    /// <summary>Override this for adiitional effects when taking a hit.</summary>
    protected virtual void DamageEffects() { }

    /// <summary>Spawns the contents at the object's position.</summary>
    public void DropLoot() {
        foreach (UnityEngine.GameObject obj in contents)
            Instantiate(obj, _myTransform.position, UnityEngine.Quaternion.identity);
    }

    /// <summary>Destroys the object and spawns its remains.</summary>
    private void Destroy(UnityEngine.Transform attackerTransform) {
        death.Invoke();
        debrisEffect.SpawnObjects(attackerTransform, deathCounts);
        if (remaining) {
            // The remains copy the local transform under the same parent, so they sit exactly
            // where the object was.
            UnityEngine.GameObject remains = Instantiate(remaining, _myTransform.parent);
            remains.transform.localPosition = _myTransform.localPosition;
            remains.transform.localRotation = _myTransform.localRotation;
            remains.transform.localScale = _myTransform.localScale;
        }
        DropLoot();
        Destroy(gameObject);
    }
    #endregion
}
