/// <summary>
/// Deals hits through trigger contact. For each non-friendly Attackable it counts how many of that
/// target's colliders are inside the trigger, and attacks on the first contact while enabled.
/// Re-enabling the component attacks everything still counted. TryAttack and TryPush apply data to
/// an entity directly, without contact tracking.
/// </summary>
[UnityEngine.DisallowMultipleComponent]
public sealed class Attacker : EntityPart {
    #region Definitions
    [System.Serializable]
    public sealed class Data {
        [UnityEngine.Range(1f, 30f)] public byte attackDamage = 1;
        [UnityEngine.Range(-2f, 2f)] public sbyte hardness;
        public float knockback = 1f;
        /// <summary>Determines how well the entity gets rotated to face pushing entity</summary>
        public float directionalRotation = 1f;
        public bool isStomper;
        /// <summary>
        /// Only damage is required; the other values default to zero hardness, knockback 1,
        /// rotation 1 and no stomping.
        /// </summary>
        public Data(byte damage, sbyte hardness = 0,  float knockback = 1f, float directionalRotation = 1f, bool isStomper = false) {
            this.attackDamage = damage;
            this.hardness = hardness;
            this.knockback = knockback;
            this.directionalRotation = directionalRotation;
            this.isStomper = isStomper;
        }
    }
    #endregion

    #region Fields
    #pragma warning disable CS0649
    [UnityEngine.SerializeField] private UltEvents.UltEvent onAttack;
    #pragma warning restore CS0649
    public Data data = new(1);
    //Handles attackables and number of contact points.
    public System.Collections.Generic.Dictionary<Attackable, uint> attackables = new();
    /// <summary>
    /// Spare dictionary swapped with attackables in OnEnable, so rebuilding the contact set
    /// allocates nothing.
    /// </summary>
    private System.Collections.Generic.Dictionary<Attackable, uint> nextAttackables = new();
    #endregion

    #region Methods
    private System.Collections.IEnumerator Start() {
        yield return null;
    }
    private void OnTriggerEnter(UnityEngine.Collider col) {
        Attackable attackable = col.GetComponent<Attackable>();
        if (attackable == null)
            return;
        if (IsFriend(attackable))
            return;
        // A further collider of an already-counted target only raises the count, so one target is
        // hit once per entry, not once per collider.
        if (attackables.ContainsKey(attackable))
            attackables[attackable]++;
        else {
            attackables.Add(attackable, 1);
            // While disabled, contacts are still recorded so that OnEnable can attack them later.
            if (!enabled)
                return;
            Attack(attackable, entity, data);
        }
    }
    private void OnTriggerExit(UnityEngine.Collider col) {
        Attackable attackable = col.GetComponent<Attackable>();
        if (attackable == null)
            return;
        if (!attackables.ContainsKey(attackable))
            return;
        // Decrements in place and reads the new count. Zero means none of the target's colliders
        // remain inside.
        uint left = --attackables[attackable];
        if (left == 0u)
            attackables.Remove(attackable);
    }
    public void OnEnable() {
        // Swaps in the empty spare before iterating, because the loop adds to attackables and a
        // dictionary can't be changed while it is enumerated.
        var temp = attackables;
        attackables = nextAttackables;
        foreach (var pair in temp) {
            Attackable attackable = pair.Key;
            // Destroyed targets (Unity null) and ones that are now friends are dropped from the
            // rebuilt set.
            if (!attackable || IsFriend(attackable))
                continue;
            Attack(attackable, entity, data);
            attackables.Add(attackable, pair.Value);
        }
        // The old dictionary becomes the cleared spare for the next enable.
        nextAttackables = temp;
        nextAttackables.Clear();
    }

    private void Attack(Attackable attackable, Entity entity, Data data) {
        attackable.Attack(entity, data);
        onAttack.Invoke();
    }

    public void TryAttack(Entity other) {
        other.Damage(entity, data);
    }

    /// <summary>Try pushing other entity inside the attacker's trigger collider.</summary>
    public void TryPush(ExtendedEntity other) {
        other.Push(entity, data);
    }
    #endregion
}
