using UnityEngine;

// A hole of EtoiGrabRaetsel: grabbing (attacking) it while an Etoi looks out of it catches that Etoi.
public sealed class Versteck : Entity
{
    public bool timeOver { get; set; }

    public sealed override void Damage(Entity attacker, Attacker.Data data)
    {
        Animator animator = GetComponentInParent<Animator>();

        if (timeOver || !animator.GetBool("etoi"))
        {
            return;
        }

        animator.SetBool("etoi", false);
        GetComponentInParent<EtoiGrabRaetsel>().NextPosition();
    }
}
