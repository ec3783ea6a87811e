/*
 * Runs an enemy configured by an armor flag and a fly mode. Init shows the matching renderer
 * groups and sets the animator parameters. While armored, hits wear down armorHealth, and the base
 * handler gets the hit with a 0 first value. Once the armor breaks, damage passes through
 * unchanged. Stun stars follow the stun overrides, and on death the stars and hurt hitbox are
 * turned off.
 */
using UnityEngine;

public sealed class TVEnemy : AnimatedPlayer
{
    [System.Serializable]
    public enum FlyMode
    {
        None,
        Default,
        Kamikaze,
    }

    [SerializeField] private PlayerUtilities.Speed _speed;
    [Range(1, 25)] [SerializeField] private byte armorHealth = 3;
    [SerializeField] private bool armored;
    [SerializeField] private FlyMode flyMode;
    [SerializeField] private GameObject stunStars;
    [SerializeField] private GameObject hurtHitBox;
    [SerializeField] private Renderer[] armor;
    [SerializeField] private Renderer[] flight;
    [SerializeField] private Renderer[] kamikaze;

    /// <summary>
    /// Records the starting armorHealth. The damage code reduces only armorHealth and never reads
    /// this value.
    /// </summary>
    public uint maxArmorHealth { get; private set; }

    protected sealed override void InitAnimatedPlayer()
    {
        maxArmorHealth = armorHealth;

        SetAllEnabled(armor, armored);
        SetAllEnabled(flight, flyMode == FlyMode.Default);
        SetAllEnabled(kamikaze, flyMode == FlyMode.Kamikaze);

        animator.SetBool("Armored", armored);
        // The cast sends None as 0, Default as 1 and Kamikaze as 2.
        animator.SetInteger("FlyState", (int)flyMode);

        speed = _speed;
    }

    protected sealed override void StartStun()
    {
        base.StartStun();
        stunStars.SetActive(true);
    }

    protected sealed override void StopStun()
    {
        base.StopStun();
        stunStars.SetActive(false);
    }

    protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
    {
        if (dead) return;

        if (armored)
        {
            // For example, armorHealth 3 and a hit of 2 leaves 1. The next hit of 2 breaks the
            // armor, and that breaking hit is still passed on with a 0 first value.
            if (armorHealth <= data.attackDamage)
            {
                armored = false;
                SetAllEnabled(armor, armored);
            }
            else
            {
                armorHealth -= data.attackDamage;
            }

            base.OnDamage(attacker, new Attacker.Data(0, data.hardness, data.knockback, data.directionalRotation, false));
        }
        else
        {
            base.OnDamage(attacker, data);
        }

        // A stun is started only when none is running, so repeated hits don't extend it.
        if (isStunned == false)
        {
            Stun(1f);
        }

        if (dead)
        {
            stunStars.SetActive(false);
            hurtHitBox.SetActive(false);
        }
    }

    private void SetAllEnabled(Renderer[] objects, bool active)
    {
        foreach (Renderer i in objects)
        {
            i.enabled = active;
        }
    }
}
