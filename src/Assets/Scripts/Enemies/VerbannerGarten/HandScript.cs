/*
 * Caches the Animator. On each physics step while the "followPlayer" bool is true, it reads the
 * main player's position and runs the facing check against it with a 180 angle.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public sealed class HandScript : ExtendedEntity
{
	private Animator animator;

    protected sealed override void InitEntity()
	{
		animator = GetComponent<Animator>();
	}

	private void FixedUpdate() 
	{
        if (!animator.GetBool("followPlayer"))
        {
            return;
        }

        Vector3 playerPos = PlayerInfo.GetMainPlayer().transform.position;
        bool isFacingPlayer = Utilities.LookPosition(transform, playerPos, 180, false);
	}
}
