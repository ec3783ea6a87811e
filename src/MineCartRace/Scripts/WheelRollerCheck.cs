/*
 * Fires enter and exit events on a trigger, split by whether a DynamicWheelRoller is found in the
 * collider's parents. Only Player entities count, and with playerOnly set only the one
 * PlayerInfo.IsPlayer accepts.
 */
using UltEvents;
using UnityEngine;

public sealed class WheelRollerCheck : MonoBehaviour
{
    [SerializeField] private bool playerOnly = true;
    [SerializeField] private bool allowMultipleEvents = false;
    [SerializeField] private UltEvent rollerEvent;
    [SerializeField] private UltEvent nonRollerEvent;
    [SerializeField] private UltEvent rollerExitEvent;
    [SerializeField] private UltEvent nonRollerExitEvent;

    private bool triggered;

    private void OnTriggerEnter(Collider other)
    {
        EventTrigger(other, true);
    }

    private void OnTriggerExit(Collider other)
    {
        EventTrigger(other, false);
    }
    
    private void EventTrigger(Collider other, bool entering)
    {
        if (other.GetComponentInParent<Entity>() is not Player player)
            return;
        
        if (playerOnly && !PlayerInfo.IsPlayer(player))
            return;

        // Without allowMultipleEvents, enters and exits must alternate: a second enter while
        // triggered, or an exit while not triggered, is ignored. triggered is still updated when
        // repeats are allowed.
        if (!allowMultipleEvents && entering == triggered)
            return;

        DynamicWheelRoller wheelRoller = other.GetComponentInParent<DynamicWheelRoller>();
        if (triggered = entering)
        {
            (wheelRoller ? rollerEvent : nonRollerEvent).Invoke();
        }
        else
        {
            (wheelRoller ? rollerExitEvent : nonRollerExitEvent).Invoke();
        }
    }
}
