/*
 * Fires one of two events, depending on whether the main player is currently a DynamicWheelRoller.
 */
using UltEvents;
using UnityEngine;

public sealed class InvokeWheelRollerEvent : MonoBehaviour
{
    [SerializeField] private UltEvent withWheelRoller;
    [SerializeField] private UltEvent withoutWheelRoller;

    public void Invoke()
    {
        if (PlayerInfo.GetMainPlayer() is DynamicWheelRoller)
        {
            withWheelRoller.Invoke();
        }
        else
        {
            withoutWheelRoller.Invoke();
        }
    }
}
