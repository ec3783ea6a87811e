/*
 * Steps a Speech through keyed lines, each shown for its duration, while the speech is shown.
 */
using System;
using UnityEngine;

public sealed class SpeechCycler : MonoBehaviour
{
    [SerializeField]
    private LineInfo[] lines;
    [SerializeField]
    private Speech speech;
    [SerializeField]
    private bool repeat;

    private uint index;
    private float nextTime;

    private void Update()
    {
        // Reached after a non-repeating run ends, or when there are no lines; from then on Update
        // does nothing.
        if (index == lines.Length)
        {
            return;
        }

        // While hidden it holds at the first line and keeps restarting the timer, so the cycle
        // begins fresh once shown.
        if (!speech.shown)
        {
            index = 0;
            LineInfo line = lines[0];
            speech.RefreshKey(line.textKey);
            nextTime = Time.time + line.duration;
            return;
        }

        if (Time.time >= nextTime)
        {
            if (++index == lines.Length)
            {
                if (repeat)
                {
                    index = 0;
                }
                else
                {
                    // Clears the text; index stays at Length.
                    speech.RefreshKey(null);
                    return;
                }
            }
            LineInfo line = lines[index];
            speech.RefreshKey(line.textKey);
            // Adding to nextTime rather than to Time.time keeps line starts on schedule even if a
            // frame runs late.
            nextTime += line.duration;
        }
    }

    [Serializable]
    public struct LineInfo
    {
        public string textKey;
        public float duration;
    }
}
