using UnityEngine;
using UltEvents;

/// <summary>
/// Beschreibt ein Event, welches nach einer bestimmten Dauer ausgelöst wird, sobald die Komponente aktiviert wurde.
/// </summary>
public sealed class DurationEvent : MonoBehaviour
{
    [SerializeField]
    private UltEvent onTimeout;
    [SerializeField]
    private float duration;

    public float remainingTime { get; set; }

    public void OnEnable()
    {
        // Each enable restarts the full duration.
        remainingTime = duration;
    }

    private void Update()
    {
        remainingTime -= Time.deltaTime;

        if (remainingTime > 0)
            return;

        // The component disables itself before invoking, so a listener that re-enables it starts a
        // fresh timer.
        enabled = false;
        onTimeout.Invoke();
    }
}
