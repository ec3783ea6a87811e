/*
 * One settings row whose value is picked from a fixed list of allowed floats and drawn as a dot on
 * a slider, with a second marker at the default. Init places the default marker and records its
 * index. SetSlider syncs the current index from a stored value. Next and ResetToDefault move the
 * index, and the caller then reads value. SetSelected swaps between two sprite sets and shows or
 * hides the arrows and the selection marker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public sealed class SettingsField : MonoBehaviour
{
	[SerializeField] private float[] sliderValues = new float[1] { 1 };

	public Image image;
	[SerializeField] private Image slider;
	[SerializeField] private Image dot;
	public TextMeshProUGUI parameter;
	public TextMeshProUGUI status;
	[SerializeField] private Image defaultMarker;
	[SerializeField] private GameObject arrows;
	[SerializeField] private GameObject selectionMarker;
	[SerializeField] private Sprites selectedSprites;
	[SerializeField] private Sprites defaultSprites;

	private uint index;
	private uint defaultIndex;

	[System.Serializable]
	private struct Sprites
	{
		[SerializeField] private Sprite image;
		[SerializeField] private Sprite slider;
		[SerializeField] private Sprite dot;
		[SerializeField] private Sprite defaultMarker;

		public void SetValues(SettingsField field)
		{
			field.image.sprite = image;
			field.slider.sprite = slider;
			field.dot.sprite = dot;
			field.defaultMarker.sprite = defaultMarker;
		}
	}

	public void SetSelected(bool selected)
	{
		(selected ? selectedSprites : defaultSprites).SetValues(this);
		arrows.SetActive(selected);
		selectionMarker.SetActive(selected);
	}

	public void SetSlider(float currentValue)
	{
		index = (uint)Array.FindIndex(sliderValues, value => currentValue == value);

		float factor = (float)index / (sliderValues.Length - 1);
		// Maps the index linearly onto x from 10 to 245. With four values, index 2 gives a factor
		// of 2/3 and an x of 10 + 156.67 = 166.67.
		dot.rectTransform.anchoredPosition = new Vector3(10 + (factor * 235), 0, 0);
	}

	public void Init(float defaultValue)
	{
		// With fewer than two values the factor below would divide by zero, so the default marker
		// is left where it is.
		if(sliderValues.Length < 2)
		{
			return;
		}

		defaultIndex = (uint)Array.FindIndex(sliderValues, value => defaultValue == value);

		float factor = (float)defaultIndex / (sliderValues.Length - 1);
		defaultMarker.rectTransform.anchoredPosition = new Vector3(10 + (factor * 235), 0, 0);
	}

	private bool Increase()
	{
		// Stops at the ends instead of wrapping. The false result lets the settings menu skip
		// saving and redrawing when nothing moved.
		if (index == sliderValues.Length - 1)
		{
			return false;
		}

		index++;

		return true;
	}

	private bool Decrease()
	{
		if (index == 0)
		{
			return false;
		}

		index--;

		return true;
	}

	public bool Next(bool forward)
	{
		return forward ? Increase() : Decrease();
	}

	public bool ResetToDefault()
	{
		// Returns false when the index is already the default index recorded by Init.
		if(index == defaultIndex)
		{
			return false;
		}

		index = defaultIndex;
		return true;
	}

	public float value => sliderValues[index];
}
