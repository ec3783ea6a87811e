using UnityEngine;
using UltEvents;

/// <summary>
/// Verwaltet ein Zählsystem, bei dem eine Aktion ausgelöst wird, wenn ein bestimmter Zählstand erreicht wird.
/// </summary>
public sealed class CountAction : MonoBehaviour
{
    [SerializeField]
    private UltEvent onCountReached;
    [SerializeField]
    private uint count;

    private uint currentCount;

    /// <summary>
    /// Erhöht den Zähler um 1 und löst die Aktion aus, wenn der Zählstand den vorgegebenen Wert erreicht.
    /// </summary>
    public void Count()
    {
        // Fires only on the exact hit. With count 3 the third call fires, and the fourth and later
        // calls stay silent until Revert.
        if (++currentCount == count)
            onCountReached.Invoke();
    }

    /// <summary>
    /// Setzt den Zähler auf 0 zurück.
    /// </summary>
    public void Revert()
    {
        currentCount = 0;
    }
}
