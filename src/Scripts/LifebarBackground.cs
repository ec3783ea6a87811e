/*
 * Makes a trailing background bar follow the lifebar's x scale downward. After the bar changes, it
 * waits changeDuration seconds, then shrinks at changeSpeed per second and stops at the bar's
 * scale.
 */
using UnityEngine;

public class LifebarBackground : MonoBehaviour {
    [SerializeField] private RectTransform lifebar;
    [SerializeField] private float changeDuration = 1;
    [SerializeField] private float changeSpeed = 0.25f;
    private float lastLifebarScale = 1;
    private float lastChangeTime;

    private void Update() {
        float barScale = lifebar.localScale.x;
        float currentScale = transform.localScale.x;
        if (currentScale == barScale) return;
        // Each new bar value restarts the wait.
        if (barScale != lastLifebarScale) {
            lastChangeTime = Time.time;
            lastLifebarScale = barScale;
        }
        if (Time.time - lastChangeTime < changeDuration) return;
        currentScale -= changeSpeed * Time.deltaTime;
        if (currentScale < barScale) currentScale = barScale;
        transform.localScale = new Vector3(currentScale, 1, 1);
    }
}
