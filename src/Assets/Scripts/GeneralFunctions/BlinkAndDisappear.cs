/*
 * After delay seconds toggles the child renderers, waiting less each time, for blinkDuration, then
 * shows them again and hands the object to Pool.Destroy. StartBlinkCoroutine stops a running blink
 * before starting anew, so two never overlap.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// After a while lets the object blink faster and faster, then puts it away (back into the Pool, or destroyed).
/// </summary>
public sealed class BlinkAndDisappear : MonoBehaviour {
    [SerializeField] private float delay = 2f;
    [SerializeField] private float blinkDuration = 1f;
    [SerializeField] private float startInterval = 0.2f;
    [SerializeField] private float endInterval = 0.05f;

    private Coroutine blinking;

    public void StartBlinkCoroutine() {
        if (blinking != null)
            StopCoroutine(blinking);
        blinking = StartCoroutine(Blink());
    }

    public IEnumerator Blink() {
        yield return new WaitForSeconds(delay);

        Renderer[] renderers = this ? GetComponentsInChildren<Renderer>() : new Renderer[0];
        bool visible = true;
        float time = 0f;
        while (time < blinkDuration) {
            // The object may be destroyed during a wait; stop then instead of touching it.
            if (!this)
                yield break;
            visible = !visible;
            SetVisible(renderers, visible);
            // Defaults: time 0 gives 0.2 s, time 0.2 gives 0.17 s, time 0.37 gives about 0.14 s.
            float interval = Mathf.Lerp(startInterval, endInterval, time / blinkDuration);
            yield return new WaitForSeconds(interval);
            time += interval;
        }

        if (!this)
            yield break;
        // Renderers end enabled, so a pooled copy respawns visible.
        SetVisible(renderers, true);
        blinking = null;
        Pool.Destroy(gameObject);
    }

    private static void SetVisible(Renderer[] renderers, bool visible) {
        foreach (Renderer renderer in renderers)
            if (renderer)
                renderer.enabled = visible;
    }
}
