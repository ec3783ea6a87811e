/*
 * Counts a serialized duration down each frame and writes it to the attached Text as mm:ss or as
 * whole seconds. Once it reaches zero it clamps to zero and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Verwaltet einen Countdown, der den verbleibenden Zeitraum in Minuten oder Sekunden anzeigt.
/// </summary>
[RequireComponent(typeof(Text))]
public sealed class Countdown : MonoBehaviour
{
    private Text text;
    [SerializeField]
    private float _duration;
    [SerializeField]
    private Display displayAs;

    public enum Display
    {
        Minutes,
        Seconds,
    }

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    public float duration
    {
        get
        {
            return _duration;
        }
        set
        {
            _duration = value;
        }
    }

    private void Update()
    {
        if (duration > 0)
            duration -= Time.deltaTime;
        else
        {
            // The zero value is still drawn once in this same frame before Update stops running.
            duration = 0;
            enabled = false;
        }
        switch (displayAs)
        {
            case Display.Minutes:
                // For example, 125.7 seconds shows as 02:05.
                text.text = string.Format("{0:00}:{1:00}", Mathf.FloorToInt(duration / 60), Mathf.FloorToInt(duration % 60));
                break;
            case Display.Seconds:
                text.text = Mathf.FloorToInt(duration).ToString();
                break;
        }
    }
}
