using UnityEngine;

/// <summary>
/// Verwaltet den Tag-Nacht-Zyklus.
/// </summary>
public sealed class DayCycleManager : MonoBehaviour
{
    [SerializeField]
    private float dayDuration = 120f; //time in seconds
    [SerializeField]
    private SkyboxChanger skyboxChanger;
    [SerializeField]
    private float time;
    [SerializeField]
    private EssenceTimeMapper timeMapper;

    /// <summary>
    /// Berechnet die aktuelle Zeit im Tag-Nacht-Zyklus und aktualisiert die Skybox entsprechend.
    /// </summary>
    public void FixedUpdate()
    {
        // time counts in days. With dayDuration 120 and a step of 0.02, each step adds 1/6000.
        // time is never wrapped here.
        time += Time.fixedDeltaTime / dayDuration;
        // The mapper is optional; without it the raw time is passed on.
        skyboxChanger.SetTime(timeMapper ? timeMapper.MapTime(time) : time);
    }
}
