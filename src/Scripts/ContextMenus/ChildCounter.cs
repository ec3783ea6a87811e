/*
 * Stores a required child count and has no behavior of its own.
 */
using UnityEngine;
using UltEvents;

public sealed class ChildCounter : MonoBehaviour
{
    public uint requiredChildCount;
}
