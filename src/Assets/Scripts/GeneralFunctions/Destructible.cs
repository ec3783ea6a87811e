/// <summary>
/// Breakable entity with a hardness gate: hits are ignored while attackable is off or when
/// robustness exceeds the attack's hardness. A surviving hit subtracts lives and spawns hit debris.
/// A hit that reaches the remaining lives calls Destroy, which fires death, spawns death debris,
/// places remains under the parent or unrotated at the world position, rolls each content item
/// against contentProbability and destroys the GameObject.
/// </summary>
[UnityEngine.RequireComponent(typeof(DebrisEffect))]
public class Destructible : Entity {
    #region Fields
    /// <summary>
    /// Compared with Attacker.Data.hardness; a hit lands only when hardness is at least this value,
    /// so robustness 1 blocks hardness 0 but not 1 or 2.
    /// </summary>
    [UnityEngine.Range(-2f, 2f)] public sbyte robustness;
    public UltEvents.UltEvent death;
    [UnityEngine.Range(1f, 25f)] [UnityEngine.SerializeField] protected byte lifes = 1;
    [UnityEngine.SerializeField] private bool spawnInParent;
    [UnityEngine.SerializeField] private DebrisEffect.SpawnCounts hitCounts = new(1, 2);
    [UnityEngine.SerializeField] private DebrisEffect.SpawnCounts deathCounts = new(2, 4);
    [UnityEngine.SerializeField] private UnityEngine.GameObject remaining;
    [UnityEngine.SerializeField] private UnityEngine.GameObject[] contents;
    [UnityEngine.SerializeField, UnityEngine.Range(0f, 1f)] private float contentProbability = 1f;
    [UnityEngine.SerializeField] private bool _attackable = true;
    private DebrisEffect debrisEffect;
    #endregion

    #region Properties
    public bool attackable { get => _attackable; set => _attackable = value; }
    #endregion
    #region Methods
    protected void Awake() {
        base.Awake();
        debrisEffect = GetComponent<DebrisEffect>();
        InitDestructible();
    }
    /// <summary>Initializes the destructible. </summary>
    protected virtual void InitDestructible() {}

    public sealed override void Damage(Entity attacker, Attacker.Data data) {
        if (!attackable) return;

        UnityEngine.Transform attackerTransform = attacker ? attacker.transform : null;

        if (robustness > data.hardness)
            return;

        if (lifes > data.attackDamage) {
            lifes -= data.attackDamage;
            debrisEffect.SpawnObjects(attackerTransform, hitCounts);
            DamageEffects();
        }
        else
            Destroy(attackerTransform);
    }

    /// <summary>Override this for adiitional effects when taking a hit.</summary>
    protected virtual void DamageEffects() { }

    /// <summary>
    /// Draws a fresh random number on each read, so each content item is rolled independently.
    /// </summary>
    private bool random {
        get => UnityEngine.Random.Range(0f, 1f) <= contentProbability;
    }
    /// <summary>Spawns each of the contents with the content probability.</summary>
    public void DropLoot() {
        // Returns early at zero, because Range(0f, 1f) can return 0, which would still pass the <=
        // test.
        if (contentProbability == 0f)
            return;
        foreach (UnityEngine.GameObject obj in contents)
            if (random)
                Instantiate(obj, _myTransform.position, UnityEngine.Quaternion.identity);
    }

    /// <summary>Destroys the object and spawns its remains.</summary>
    public void Destroy(UnityEngine.Transform attackerTransform) {
        death.Invoke();
        debrisEffect.SpawnObjects(attackerTransform, deathCounts);
        if (remaining) {
            if (spawnInParent) {
                UnityEngine.GameObject remains = Instantiate(remaining, _myTransform.parent);
                remains.transform.localPosition = _myTransform.localPosition;
                remains.transform.localRotation = _myTransform.localRotation;
                remains.transform.localScale = _myTransform.localScale;
            } else
                Instantiate(remaining, _myTransform.position, UnityEngine.Quaternion.identity);
        }
        DropLoot();
        Destroy(gameObject);
    }
    #endregion
}
