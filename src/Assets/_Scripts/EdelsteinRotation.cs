using System;
using UltEvents;
using UnityEngine;

/// <summary>
/// Verwaltet die Rotation der Edelsteine im Progress Spiel.
/// </summary>
public sealed class EdelsteinRotation : MonoBehaviour
{
    /// <summary>
    /// Static fields, so every instance shares one rotation and one leave time.
    /// </summary>
    private static int rotationCount = 0;
    private static DateTime lastTime;
    private DateTime joinTime;
    public UltEvent[] rotationDepending;

    /// <summary>
    /// Rotiert weiter, wenn seit dem letzten Verlassen genug Zeit vergangen ist, und löst das passende Event aus.
    /// </summary>
    public void CheckRotation()
    {
        joinTime = DateTime.Now;
        // The rotation advances one step only when at least 120 s have passed since lastTime.
        // Before any OnLeave it never advances. The steps cycle 0 to 4, so rotationDepending needs
        // at least five entries.
        if (lastTime != DateTime.MinValue && lastTime.AddSeconds(120f) <= joinTime)
        {
            if (rotationCount < 4)
            {
                rotationCount++;
            }
            else
            {
                rotationCount = 0;
            }
        }
        rotationDepending[rotationCount].Invoke();
    }
    /// <summary>
    /// Startet einen Timer beim Spieler beim verlassen des Raumes.
    /// </summary>
    public void OnLeave()
    {
        // The timer restarts only on the first leave, or once the previous 120 s window has ended
        // by the last join. Leaving again earlier keeps the old start.
        if (lastTime.AddSeconds(120f) <= joinTime || lastTime == DateTime.MinValue)
        {
            lastTime = DateTime.Now;
        }
    }
}
