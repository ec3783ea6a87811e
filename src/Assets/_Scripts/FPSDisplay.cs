using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Zeigt die derzeitige Anzahl an geladenen Frames pro Sekunde an.
/// </summary>
public sealed class FPSDisplay : MonoBehaviour
{
    /// <summary>
    /// Starts with one sample of 60 fps, so the first readout never divides by zero.
    /// </summary>
    float fpsSum = 60f, fpsCounter = 1f;
    Coroutine running;
    /// <summary>
    /// Static, so the last FPSDisplay to wake owns the text.
    /// </summary>
    public static TextMeshProUGUI fpsDisplayer { get; private set; }

    void Awake()
    {
        fpsDisplayer = GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        running = StartCoroutine(Running());
    }

    void OnDisable()
    {
        StopCoroutine(running);
    }

    void Update()
    {
        // Adds the instantaneous frame rate, unaffected by time scale.
        fpsSum += 1f / Time.unscaledDeltaTime;
        ++fpsCounter;
    }

    IEnumerator Running()
    {
        WaitForSecondsRealtime waiter = new WaitForSecondsRealtime(.25f);
        while(true)
        {
            // Display new fps every quarter of a second in the format "xx.xx FPS"
            float fps = fpsSum / fpsCounter;

            uint units = (uint)fps;
            // The value is truncated, not rounded. 59.876 gives 59 and 5987 % 100 = 87, shown as
            // "59.87 FPS".
            uint decimals = (uint)(fps * 100);

            decimals %= 100;
            fpsDisplayer.text = string.Format("{0}.{1:00} FPS", units, decimals);

            yield return waiter;
            // Halving both sum and count keeps the mean but halves the weight of older samples
            // every quarter second.
            fpsSum /= 2f;
            fpsCounter /= 2f;
        }
    }
}
