/*
 * At Start, invokes startEvent when the saved activation for context and index is present, or when
 * it is absent if notContain is set.
 */
using UnityEngine;
using UltEvents;

public class ConditionEvent : MonoBehaviour
{
    [SerializeField] private uint context;
    [SerializeField, Range(0, 31)] private byte index;
    [SerializeField] private UltEvent startEvent;
    [SerializeField] private bool notContain;

    void Start()
    {
        ActivationIndex info = default(ActivationIndex);
#pragma warning disable 618
        info.context = context;
        info.index = index;
#pragma warning restore 618
        if (Savegame.self.activated.Contains(info) != notContain)
        {
            startEvent.Invoke();
        }
    }
}
