/// <summary>
/// While active, takes hits: calls TimeManager.Stop with sqrt(damage/1000), which is 0.1 for damage
/// 10, then hands the hit to the entity's Damage.
/// </summary>
[UnityEngine.DisallowMultipleComponent]
public sealed class Attackable : EntityPart {
    #region Methods
    public void Attack(Entity attackerEntity, Attacker.Data data) {
        if (!gameObject.activeInHierarchy)
            return;
        TimeManager.Stop(UnityEngine.Mathf.Sqrt(data.attackDamage / 1000f));
        entity.Damage(attackerEntity, data);
    }
    #endregion
}
