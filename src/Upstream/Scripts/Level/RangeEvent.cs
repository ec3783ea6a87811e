/*
 * Tracks whether each value passed to SetValue lies in the half-open range from minValue up to but
 * not including maxValue. Entering the range fires onStart, leaving it fires onStop, and every
 * further in-range call after entering fires onStay.
 */
using UltEvents;
using UnityEngine;

public sealed class RangeEvent : MonoBehaviour
{
	[SerializeField]
	private UltEvent onStart;

	[SerializeField]
	private float minValue;

	[SerializeField]
	private float maxValue = float.PositiveInfinity;

	[SerializeField]
	private UltEvent onStop;

	[SerializeField]
	private UltEvent onStay;

	private bool valueReached;

	public void SetValue(float value)
	{
		bool flag = value >= minValue && value < maxValue;
		if (valueReached & flag)
		{
			onStay.Invoke();
		}
		if (valueReached != flag)
		{
			valueReached = flag;
			(valueReached ? onStart : onStop).Invoke();
		}
	}
}
