using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen to black, calls back (to switch scenes, teleport...), and fades in again; a scene starts faded in from black.
/// Runs on unscaled time, so it also fades while the game is paused.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public sealed class Fader : MonoBehaviour
{
    [SerializeField] private float duration = 0.5f;

    private CanvasGroup group;

    public bool isFading { get; private set; }

    private void Awake()
    {
        group = GetComponent<CanvasGroup>();
        group.alpha = 1;
        group.blocksRaycasts = true;
        StartCoroutine(Fading(null));
    }

    public void Fade(Utilities.Call call)
    {
        if (isFading)
            return;
        StartCoroutine(Fading(call));
    }

    /// <summary>
    /// Starts the game from a savegame asset, e.g. the initial state of a new game.
    /// </summary>
    public void LoadState(Savegame state)
    {
        state.LoadInto();
        Fade(Savegame.Reload);
    }

    private IEnumerator Fading(Utilities.Call call)
    {
        isFading = true;
        group.blocksRaycasts = true;
        if (call != null)
        {
            while (group.alpha < 1)
            {
                group.alpha += Time.unscaledDeltaTime / duration;
                yield return null;
            }
            call();
            yield return null;
        }
        while (group.alpha > 0)
        {
            group.alpha -= Time.unscaledDeltaTime / duration;
            yield return null;
        }
        group.blocksRaycasts = false;
        isFading = false;
    }
}
