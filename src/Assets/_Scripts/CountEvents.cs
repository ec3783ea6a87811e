using UnityEngine;
using UltEvents;

/// <summary>
/// Verwaltet eine Liste von Events, die ausgelöst werden, wenn der Zähler bestimmte Schwellen erreicht.
/// </summary>
public sealed class CountEvents : MonoBehaviour
{
    [SerializeField]
    private UltEvent[] onCountReached;

    private uint currentCount;

    /// <summary>
    /// Erhöht den Zähler um 1 und löst das entsprechende Event aus, wenn die Anzahl der zu verwaltenden Events noch nicht überschritten wurde.
    /// </summary>
    public void Count()
    {
        // Events fire one per call in array order. Calls past the last one are ignored.
        if (currentCount >= onCountReached.Length)
            return;
        onCountReached[currentCount++].Invoke();
    }
    /// <summary>
    /// Erniedrigt den Zählstand um 1
    /// </summary>
    public void CountDown()
    {
        // At 0 the uint wraps to its maximum, and Count then returns early until ResetCount.
        currentCount--;
    }

    /// <summary>
    /// Setzt den Zähler auf 0 und bereitet die CountEvents-Instanz für einen neuen Durchlauf vor.
    /// </summary>
    public void ResetCount()
    {
        currentCount = 0;
    }
}
