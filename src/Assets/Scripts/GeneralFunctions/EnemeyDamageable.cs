/// <summary>
/// Lives without a health bar, save data or regeneration: Init fills to maxLives, and each non-zero
/// hit subtracts damage, calling player.Kill at zero.
/// </summary>
public sealed class EnemeyDamageable : Damageable {
    public override void Init() {
        currentLives = maxLives;
    }
    public override bool OnAttacked(Player player, Attacker.Data data) {
        if (data.attackDamage == 0)
            return false;
        if (currentLives > data.attackDamage)
            currentLives -= data.attackDamage;
        else
            currentLives = 0;
        if (currentLives <= 0)
            player.Kill();
        return true;
    }
}
