/*
 * Word variable asset that also holds a Message, creatable from the asset menu.
 */
using UltEvents;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/TriggerWordVariable")]
public sealed class TriggerWordVarialbe : WordVariable
{
    public Message gameEvent;
}
