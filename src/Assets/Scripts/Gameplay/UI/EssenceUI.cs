/*
 * Shows the held essence, its preview and the power bar. Setting essence shows or hides the fader
 * and the collected icons; when a new essence arrives and fader.Finish() returns true, the
 * highlight fade is restarted. Setting preview toggles the preview icon only. remainingPower maps
 * a 0–1 value onto the mask padding.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public sealed class EssenceUI : MonoBehaviour
{
    [SerializeField] private EssenceIcon previewIcon;
    [SerializeField] private EssenceIcon[] collectedIcons;
    [SerializeField] private RectMask2D powerBar;
    [SerializeField] private CanvasGroup highlight;
    [SerializeField] private float highlightDuration = 1f;
    [SerializeField] private float fadeOutDuration = 1f;
    [SerializeField] private float minPadding;
    [SerializeField] private float maxPadding;

    private CanvasGroupFader fader;

    private Essence _essence;
    private Essence _preview;
    private Coroutine fading;
    private float _remainingPower;

    private void Awake()
    {
	fader = GetComponentInParent<CanvasGroupFader>();
    }

    public Essence essence
    {
	get => _essence;
	set
	{
	    if (value == _essence) return;
	    _essence = value;

	    // A null essence converts to false and hides the group.
	    fader.shown = value;

	    foreach (var icon in collectedIcons)
	    {
		icon.gameObject.SetActive(value);
		if (value) icon.Set(value, true);
	    }

	    if (value && fader.Finish())
	    {
		if (fading != null) StopCoroutine(fading);
		fading = StartCoroutine(Fading());
	    }
	}
    }

    public Essence preview
    {
	get => _preview;
	set
	{
	    if (value == _preview) return;
	    _preview = value;

	    if (previewIcon)
	    {
		previewIcon.gameObject.SetActive(value);
		if (value) previewIcon.Set(value, false);
	    }
	}
    }

    /// <summary>
    /// Holds the highlight fully visible for highlightDuration, then fades it linearly over
    /// fadeOutDuration, and finally sets it to exactly 0.
    /// </summary>
    private IEnumerator Fading()
    {
	float ratio = 0f;
	highlight.alpha = 1f - ratio;

	yield return new WaitForSeconds(highlightDuration);

	float startTime = Time.time;
	do
	{
	    highlight.alpha = 1f - ratio;
	    yield return null;

	    ratio  = (Time.time - startTime) / fadeOutDuration;
	} while (ratio < 1f);

	highlight.alpha = 0f;
    }

    public float remainingPower
    {
	get => _remainingPower;
	set
	{
	    _remainingPower = value;
	    // Vector3.forward converts to a Vector4 with only z set, so only the right padding
	    // changes. A value of 1 gives minPadding, 0 gives maxPadding, and 0.5 gives the midpoint.
	    powerBar.padding = Vector3.forward * Mathf.Lerp(maxPadding, minPadding, value);
	}
    }
}
