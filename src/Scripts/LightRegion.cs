/*
 * Moves a light and a trigger sphere with the main player each fixed step. filled rises at
 * 1/onDuration per second while on is true. After on turns false, filled holds for stayDuration
 * seconds, then falls at 1/offDuration per second. When filled empties, the player is killed.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider), typeof(Light))]
public sealed class LightRegion : MonoBehaviour {
    [SerializeField] private float stayDuration = 10;
    [SerializeField] private float onDuration = 5;
    [SerializeField] private float offDuration = 5;
    private float scale;
    private float intensity;
    private float filled = 1;
    private SphereCollider sphere;
    public bool on { get; set; }
    private Light light;
    private float onTime;

    private void Awake() {
        sphere = GetComponent<SphereCollider>();
        scale = sphere.radius;
        // The authored radius becomes the full size, and the sphere starts at 0.
        sphere.radius = 0;

        light = GetComponent<Light>();
        intensity = light.intensity;
    }

    private void FixedUpdate() {
        Player player = PlayerInfo.GetMainPlayer();
        transform.position = player.center.position;

        if (on) {
            if (filled < 1) filled += Time.fixedDeltaTime / onDuration;

            if (filled > 1) filled = 1;
            onTime = Time.fixedTime;
        }
        else {
            if (Time.fixedTime < onTime + stayDuration) return;

            if (filled > 0) filled -= Time.fixedDeltaTime / offDuration;

            // Kill is called on every fixed step while filled stays at or below 0.
            if (filled <= 0) player.Kill();
        }

        // Eased size: filled 0.5 gives sin(0.25·π/2) ≈ 0.38 of the full radius.
        sphere.radius = scale * Mathf.Sin(filled * filled * Mathf.PI / 2);
        light.intensity = intensity * filled;
    }
}
