/*
 * Drives a heart display on a CanvasGroup. lastLives is the count of held hearts and is shared by
 * every method. Init flags extra hearts and opens the unused slots. SetLives and SetHealth close
 * or open LifeDisplay switchers to match a new count; from SetHealth, a closed switcher is a held
 * heart and an open one an empty slot. Fade animates alpha between show and hide events, and the
 * pulse coroutine scales the last held heart. Start caches the CanvasGroup, so it must run before
 * Fade or fadedIn is used, and lifes must have an entry for every counted heart.
 */
using UltEvents;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public sealed class HealthBar : MonoBehaviour
{
    [SerializeField] private LifeDisplay[] lifes = null;
    [SerializeField] private float fadeDuration = 1;
    [SerializeField] private float pauseDuration = 1;
    [SerializeField] private float pulseDuration = 0.25f;
    [SerializeField] private float pulseScale = 1.13f;
    [SerializeField] private UltEvent onShow = null;
    [SerializeField] private UltEvent onShown = null;
    [SerializeField] private UltEvent onHide = null;
    [SerializeField] private UltEvent onHidden = null;
    private byte lastLives;
    private CanvasGroup canvasGroup;
    private Coroutine fading;
    private Coroutine pulsating;

    public bool fadedIn => canvasGroup.alpha >= 1;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Init(byte maxLives, byte extraLives)
    {
        // Byte sum. For example, maxLives 3 and extraLives 2 give lastLives 5: slots 3 and 4 are
        // flagged extra, and slots 5 up to the array end are flagged extra and opened at once.
        lastLives = (byte)(maxLives + extraLives);

        for (byte lifeIndex = maxLives; lifeIndex < lastLives; lifeIndex++)
        {
            lifes[lifeIndex].SetExtra(true);
        }
        for (byte lifeIndex = lastLives; lifeIndex < lifes.Length; lifeIndex++)
        {
            lifes[lifeIndex].SetExtra(true);
            lifes[lifeIndex].switcher.open = true;
            lifes[lifeIndex].switcher.FinishAction();
        }
    }

    public void Fade(bool fadeIn)
    {
        if (fading != null)
            StopCoroutine(fading);
        fading = StartCoroutine(fadeIn ? FadingIn(fadeDuration) : FadingOut(fadeDuration));
    }

    private System.Collections.IEnumerator FadingIn(float fadeDuration)
    {
        onShow.Invoke();
        yield return StartCoroutine(Fading(1, fadeDuration));
        onShown.Invoke();
    }

    private System.Collections.IEnumerator FadingOut(float fadeDuration)
    {
        onHide.Invoke();
        yield return StartCoroutine(Fading(0, fadeDuration));
        onHidden.Invoke();
    }

    private System.Collections.IEnumerator Fading(float endAlpha, float time)
    {
        // The fade starts from the current alpha, so a fade begun part way through still takes the
        // full time to cover the remaining distance.
        float startAlpha = canvasGroup.alpha;
        float start = Time.time;
        float runTime = Time.time - start;
        // Time-based lerp: with time 1 and 0.4 seconds elapsed, alpha is 40% of the way to
        // endAlpha. Once elapsed reaches time, the loop ends and alpha is set exactly to endAlpha.
        // A time of 0 skips the loop entirely.
        while (runTime < time)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, runTime / time);
            yield return null;
            runTime = Time.time - start;
        }
        canvasGroup.alpha = endAlpha;
        fading = null;
    }

    public void SetLives(byte maxLives, byte extraLives)
    {
        // The pulse is stopped before lastLives changes, because StopPulse resets the heart at
        // lastLives - 1 and would reset the wrong heart after the update.
        StopPulse();
        if (!fadedIn)
            Fade(true);
        byte formerLives = lastLives;
        lastLives = (byte)(maxLives + extraLives);
        // Clears the extra flag on the first maxLives slots.
        for (byte lifeIndex = 0; lifeIndex < maxLives; lifeIndex++)
        {
            lifes[lifeIndex].SetExtra(false);
        }
        // Closes the slots between the old total and the new one; for example, going from 5 to 7
        // closes slots 5 and 6. When the total drops, this loop does nothing.
        for (byte lifeIndex = formerLives; lifeIndex < lastLives; lifeIndex++)
        {
            lifes[lifeIndex].switcher.open = false;
        }
    }

    public void StartPulse()
    {
        StopPulse();
        pulsating = StartCoroutine(Pulsating());
    }

    public void StopPulse()
    {
        // With no lives there is no last heart to reset, and lastLives - 1 would fall outside the
        // array.
        if (lastLives == 0)
            return;
        lifes[lastLives - 1].rect.localScale = Vector3.one;
        if (pulsating == null)
            return;
        StopCoroutine(pulsating);
        pulsating = null;
    }

    private System.Collections.IEnumerator Pulsating()
    {
        // The waiters are built once and reused. The heart at lastLives - 1 is read again on every
        // pass, so the pulse follows SetHealth changes. Each cycle is pauseDuration at normal
        // size, then pulseDuration enlarged.
        WaitForSeconds pauseWaiter = new WaitForSeconds(pauseDuration);
        WaitForSeconds pulseWaiter = new WaitForSeconds(pulseDuration);
        while (true)
        {
            yield return pauseWaiter;
            lifes[lastLives - 1].rect.localScale = new Vector3(pulseScale, pulseScale, 1);
            yield return pulseWaiter;
            lifes[lastLives - 1].rect.localScale = Vector3.one;
        }
    }

    public void SetHealth(byte health)
    {
        // Moves lastLives one step at a time toward health. From 3 to 5 it closes slots 3 then 4
        // (post-increment). From 5 to 3 it opens slots 4 then 3 (pre-decrement).
        while (lastLives < health)
        {
            lifes[lastLives++].switcher.open = false;
        }
        while (lastLives > health)
        {
            lifes[--lastLives].switcher.open = true;
        }
    }
}
