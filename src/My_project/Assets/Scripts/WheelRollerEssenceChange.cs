/*
 * Essence change that gives every DynamicWheelRoller among the affected entities this change's
 * roll settings; unapply adds nothing beyond the base reset.
 */
using UnityEngine;

public sealed class WheelRollerEssenceChange : EssenceChange
{
    [SerializeField] private RollSettings settings;

    protected sealed override void OnApplyEssenceChange(Components components)
    {
        foreach (Entity entity in components.entities)
        {
            // Other entity types are skipped.
            if (entity is DynamicWheelRoller wheelRoller)
            {
                wheelRoller.settings = settings;
            }
        }
    }
}
