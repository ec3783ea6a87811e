using UnityEngine;

public sealed class HandDamageScript : ExtendedEntity
{
    #region VFX

    // damaging subroutine runs on the hand plane, which also takes care of changing the essence
    // the following two attributes will instantiate a particle effect indicating that the platform has been damaged
    [SerializeField]
    private GameObject handObject;

    [SerializeField]
    private Transform particleSpawn;

    [SerializeField]
    private GameObject iceExplosion;

    #endregion

    [SerializeField]
    private string damageParameter;
    [SerializeField]
    private string isIceParameter;

    private Animator animator;

    [SerializeField]
    private EssenceObject essenceChanger;

    [SerializeField]
    private Essence brokenEssence;

    [SerializeField]
    private float knockback;

    protected sealed override void InitEntity()
	{
		animator = GetComponentInParent<Animator>();
	}

    protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
    {
        // Hits are ignored unless the animator reports the ice state.
        if (!animator.GetBool(isIceParameter))
		{
			return;
		}

		Transform player = PlayerInfo.GetPlayer().player.transform;
        bool isFacingPlayer = Utilities.LookPosition(handObject.transform, player.position, 180, false);

        animator.SetBool(damageParameter, true);

        // explosion after being hit
        Instantiate(iceExplosion, particleSpawn.position, Quaternion.identity);

        // the ice platform essence will be switched to default
        essenceChanger.TryChangeEssence(brokenEssence);

        // the idle animation-cycle will play normally after broken
        animator.speed = 1f;

        // The normal points from the attacker toward the hand, so -normal pushes the attacker away
        // from the hand.
        Vector3 normal = (transform.position - attacker.transform.position).normalized;
        if (attacker is ExtendedEntity ex)
        {
            // The push strength is the attacker's own knockbackAsAttacker multiplied by this
            // hand's knockback.
            ex.Push(Utilities.ComputeKnockback(-normal, ex.knockbackAsAttacker * knockback, attacker.transform.up));
            ex.Turn(Utilities.ComputeDirectionalRotation(-normal, ex.rotationalKnockbackAsAttacker * data.directionalRotation, attacker.transform.up));
        }
    }
}
