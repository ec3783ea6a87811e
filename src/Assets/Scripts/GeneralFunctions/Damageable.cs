/// <summary>
/// Tracks a player's lives, split into base lives (maxLives plus saved heart containers) and extra
/// lives above them that are also counted in the savegame. OnAttacked subtracts damage, kills the
/// player at zero and drives the HealthBar, which fades in on a hit and out later. One coroutine
/// slot, hiding, runs either a delayed fade-out or, when regeneration applies, a refill to the base
/// count followed by the fade-out; starting a new one cancels the old. Init must run first so that
/// defaultLives is set.
/// </summary>
public class Damageable : UnityEngine.MonoBehaviour {
    #region Definitions
    #pragma warning disable CS0659
    /// <summary>
    /// Regeneration timing: wait timeUntilStart seconds after a hit, then restore one life every
    /// durationPerLife seconds.
    /// </summary>
    [System.Serializable] private struct RegenerationSettings {
        public float durationPerLife;
        public float timeUntilStart;

        /// <summary>
        /// Interpolates both fields independently; ratio 0 gives self and ratio 1 gives other.
        /// </summary>
        public static RegenerationSettings Lerp(RegenerationSettings self, RegenerationSettings other, float ratio) {
            return new() {
                durationPerLife = UnityEngine.Mathf.Lerp(self.durationPerLife, other.durationPerLife, ratio),
                timeUntilStart = UnityEngine.Mathf.Lerp(self.timeUntilStart, other.timeUntilStart, ratio),
            };
        }
    }
    #pragma warning restore CS0659
    [System.Serializable] public sealed class HitEvent : UltEvents.UltEvent<Entity> {}
    #endregion

    #region Fields
    public byte maxLives = 6;
    /// <summary>
    /// Base lives without extra lives. currentLives above this means extra lives are being spent.
    /// </summary>
    private byte defaultLives = 0;
    public byte currentLives { get; set; } = 0;
    #pragma warning disable CS0649
    [UnityEngine.SerializeField] private bool canRegenerate = false;
    [UnityEngine.SerializeField] private RegenerationSettings
    defaultRegeneration = new() {
        durationPerLife = 2f,
        timeUntilStart  = 8f,
    };
    [UnityEngine.SerializeField] private RegenerationSettings improvedRegeneration = new() {
        durationPerLife = 1f,
        timeUntilStart  = 1f,
    };
    /// <summary>
    /// Shapes how the outfit's healing value maps onto the blend between improved and default
    /// regeneration (see Regenerating).
    /// </summary>
    [UnityEngine.SerializeField] private float improvementExponent = 1.5f;
    [UnityEngine.SerializeField] private HitEvent hitEvent;
    #pragma warning restore CS0649
    /// <summary>
    /// The running fade or regeneration coroutine, kept so that a new hit can stop it first.
    /// </summary>
    private UnityEngine.Coroutine hiding;
    #endregion

    #region Methods
    public virtual void Init() {
        defaultLives = maxLives;
        HealthBar healthBar = Inventory.self.healthBar;
        // Heart containers and extra lives only count when a health bar exists; without one the
        // entity has just maxLives.
        if (healthBar) {
            defaultLives += Savegame.self.heartContainerCount;
            healthBar.Init(defaultLives, Savegame.self.extraLifeCount);
        }
        currentLives = (byte)(defaultLives + (healthBar ? Savegame.self.extraLifeCount : 0));
    }
    private void HideLives(HealthBar healthBar, bool shouldRegenerate) {
        if (hiding != null)
            StopCoroutine(hiding);
        hiding = StartCoroutine(shouldRegenerate ? Regenerating(healthBar) : Hiding(healthBar, 2f));
    }
    /// <summary>
    /// Recomputes both counts from scratch, so currentLives returns to full base plus extra lives
    /// regardless of earlier damage. The bar is then redrawn and scheduled to hide.
    /// </summary>
    public void RefreshLives(byte heartContainers, byte extraLives) {
        defaultLives = (byte)(maxLives + heartContainers);
        currentLives = (byte)(defaultLives + extraLives);
        HealthBar healthBar = Inventory.self.healthBar;
        if (healthBar) {
            healthBar.SetLives(defaultLives, extraLives);
            HideLives(healthBar, false);
        }
    }
    public float GetLifePoints() {
        return currentLives;
    }
    public virtual bool OnAttacked(Player player, Attacker.Data data) {
        HealthBar healthBar = Inventory.self.healthBar;
        // Zero damage is reported as not handled and changes nothing.
        if (data.attackDamage == 0)
            return false;    
        // Damage at or above the remaining lives skips the bookkeeping and the hit event and goes
        // straight to zero.
        if (currentLives > data.attackDamage) {
            if (currentLives > defaultLives) { // using extra lives
                // Saved extra lives drop by the full damage, clamped at zero. With 6 base and 2
                // extra (current 8) and damage 3, the save goes to 0 and current to 5.
                if (Savegame.self.extraLifeCount > data.attackDamage)
                    Savegame.self.extraLifeCount -= data.attackDamage;
                else
                    Savegame.self.extraLifeCount = 0;
            }
            currentLives -= data.attackDamage;
            // Regeneration only refills up to base lives; extra lives lost are not restored here.
            bool shouldRegenerate = canRegenerate && currentLives < defaultLives;
            if (healthBar)
                HideLives(healthBar, shouldRegenerate);
            hitEvent.Invoke(player);
        } else
            currentLives = 0;
        if (healthBar) {
            if (!healthBar.fadedIn)
                healthBar.Fade(true);
            UpdateHealthUI(healthBar);
        }
        if (currentLives <= 0)
            player.Kill();
        return true;
    }
    private void UpdateHealthUI(HealthBar healthBar) {
        healthBar.SetHealth(currentLives);
    }
    private System.Collections.IEnumerator Regenerating(HealthBar healthBar) {
        if (healthBar)
            healthBar.StartPulse();
        // The healing stat becomes a blend ratio. Healing 1 gives (11-1)/10 = 1, which is the
        // default settings (start 8s, 2s per life). Healing 10 gives 0.1; raised to 1.5 that is
        // about 0.032, giving a start of about 1.2s and about 1.03s per life with the values
        // shown.
        float ratio = (11 - Savegame.self.outfitInfos[(int)Savegame.self.currentOutfit].healing) / 10f;
        ratio = UnityEngine.Mathf.Pow(ratio, improvementExponent);
        RegenerationSettings regeneration = RegenerationSettings.Lerp(improvedRegeneration, defaultRegeneration, ratio);
        yield return new UnityEngine.WaitForSeconds(regeneration.timeUntilStart);
        if (healthBar)
            healthBar.StopPulse();
        // The first life returns right after the start delay, and each further one waits
        // durationPerLife, so the loop stops exactly at defaultLives.
        if (currentLives < defaultLives) {
            ++currentLives;
            if (healthBar)
                UpdateHealthUI(healthBar);
            // One WaitForSeconds instance is reused for every step of the loop.
            UnityEngine.WaitForSeconds waiter = new(regeneration.durationPerLife);
            while (currentLives < defaultLives) {
                yield return waiter;
                ++currentLives;
                if (healthBar)
                    UpdateHealthUI(healthBar);
            }   
        }
        // After refilling, the bar stays visible one more second before Hiding fades it.
        yield return Hiding(healthBar, 1f);
    }
    private System.Collections.IEnumerator Hiding(HealthBar healthBar, float seconds) {
        yield return new UnityEngine.WaitForSeconds(seconds);
        if (healthBar)
            healthBar.Fade(false);
        hiding = null; // required because we might be inside a coroutine
    }
    #endregion
}
