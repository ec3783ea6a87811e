/*
 * Essence change that sets attack data and swim ability and scales body mass by density, then
 * reverts them on unapply.
 */
using UnityEngine;
using UltEvents;

public sealed class GeneralEssenceChange : EssenceChange
{
    [SerializeField] private float density = 1f;
    [SerializeField] private Attacker.Data attackData;
    [SerializeField] private sbyte swimAbility;

    [SerializeField] private UltEvent startEvent = null;
    [SerializeField] private UltEvent stopEvent = null;


    protected sealed override void OnApplyEssenceChange(Components components)
    {
        foreach (Attacker attacker in components.attackers)
        {
            attacker.data = attackData;
        }

        foreach (DynamicBody body in components.bodies)
        {
            // Unapply divides by the same density, so apply and unapply must alternate to restore
            // the mass; for example, mass 2 with density 3 becomes 6 and then 2.
            body.mass *= density;
            body.swimAbility = swimAbility;
        }

        startEvent.Invoke();
    }

    protected sealed override void OnUnapplyEssenceChange(Components components)
    {
        foreach (Attacker attacker in components.attackers)
        {
            // Resets to fixed attack data, not to the value held before apply.
            attacker.data = new Attacker.Data(0, 0, 1f, 1f, false);
        }

        foreach (DynamicBody body in components.bodies)
        {
            body.mass /= density;
            body.swimAbility = 0;
        }

        stopEvent.Invoke();
    }
}
