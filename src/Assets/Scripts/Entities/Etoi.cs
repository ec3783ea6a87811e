/*
 * A walker that switches its state manager on damage and when players enter or leave its trigger,
 * and leaves the dig state in place.
 */
using UnityEngine;

public sealed class Etoi : SimpleWalker
{
    private EtoiStateManager furry;
    private float timer;

    private void Start()
    {
        furry = gameObject.GetComponent<EtoiStateManager>();
    }

    protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
    {
        EtoiStateManager furryStateManager = gameObject.GetComponent<EtoiStateManager>();
        
        if (furryStateManager.GetState() != furryStateManager.digState)
            furryStateManager.SwitchState(furryStateManager.hitState);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!(other.GetComponentInParent<Entity>() is Player))
            return;

        // The love state has a 15-second cooldown. Entering at t=10 switches and sets the timer to
        // 25, while re-entering at t=20 does nothing. The timer resets even when digging blocks
        // the switch.
        if (timer < Time.time && furry.GetState() != furry.digState)
            furry.SwitchState(furry.loveState);

        if (timer < Time.time)
            timer = Time.time + 15.0f;
    }

    private void OnTriggerExit(Collider other)
    {
        if (!(other.GetComponentInParent<Entity>() is Player))
            return;
        
        if (furry.GetState() != furry.digState && furry.GetState() != furry.hitState)
            furry.SwitchState(furry.animationState);
    }
}
