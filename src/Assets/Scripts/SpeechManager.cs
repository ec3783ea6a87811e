using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the speech bubbles of the speeches within their range of the main player, grown in over a short time, on the screen over the speaker.
/// Speeches add themselves; they are hidden while a dialog or cutscene runs.
/// </summary>
public sealed class SpeechManager : MonoBehaviour
{
    private static SpeechManager self;
    private static readonly List<Speech> speeches = new List<Speech>();

    [SerializeField] private TextMeshProUGUI bubblePrefab;
    [SerializeField] private float growDuration = 0.25f;

    private readonly Dictionary<Speech, TextMeshProUGUI> bubbles = new Dictionary<Speech, TextMeshProUGUI>();
    private bool hidden;

    private void Awake()
    {
        self = this;
        speeches.Clear();
    }

    private void OnDestroy()
    {
        if (self == this)
            self = null;
    }

    /// <summary>
    /// Returns false while there is no manager yet; the speech then adds itself again at its start.
    /// </summary>
    public static bool Add(Speech speech)
    {
        if (!self)
            return false;
        if (!speeches.Contains(speech))
            speeches.Add(speech);
        return true;
    }

    public static void Remove(Speech speech)
    {
        speeches.Remove(speech);
        if (self)
            self.Hide(speech);
    }

    public static void Show(bool show)
    {
        if (self)
            self.hidden = !show;
    }

    private void Hide(Speech speech)
    {
        speech.shown = false;
        if (bubbles.Remove(speech, out var bubble))
            Destroy(bubble.gameObject);
    }

    private void LateUpdate()
    {
        var player = PlayerInfo.GetMainPlayer();
        var camera = PlayerInfo.mainCamera;
        foreach (var speech in speeches.ToArray())
        {
            var inRange = !hidden && player && camera && speech.text != null &&
                          Vector3.Distance(player.transform.position, speech.position) <= speech.range;
            if (!inRange)
            {
                Hide(speech);
                continue;
            }
            if (!bubbles.TryGetValue(speech, out var bubble))
            {
                bubble = Instantiate(bubblePrefab, transform);
                bubble.transform.localScale = Vector3.zero;
                bubbles[speech] = bubble;
                speech.shown = true;
                speech.onAppear.Invoke();
            }
            bubble.text = speech.text;
            bubble.transform.position = camera.WorldToScreenPoint(speech.position);
            var scale = bubble.transform.localScale.x;
            if (scale < 1)
            {
                scale = Mathf.Min(1, scale + Time.deltaTime / growDuration);
                bubble.transform.localScale = Vector3.one * scale;
                if (scale >= 1)
                    speech.onGrown.Invoke();
            }
        }
    }
}
