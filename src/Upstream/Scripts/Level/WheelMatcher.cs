/*
 * Each frame, converts every wheel's rotation about its right axis into one of symbolCount
 * sectors, as WheelEvents does, and compares each in order against wheelSymbols. matched fires
 * onMatch or onUnmatch only when its value changes.
 */
using UltEvents;
using UnityEngine;

public sealed class WheelMatcher : MonoBehaviour
{
	[SerializeField]
	private Transform[] wheels;

	[SerializeField]
	private uint symbolCount = 6u;

	[SerializeField]
	private uint[] wheelSymbols;

	[SerializeField]
	private bool onceOnly = true;

	[SerializeField]
	private UltEvent onMatch;

	[SerializeField]
	private UltEvent onUnmatch;

	private bool _matched;

	private bool matched
	{
		get
		{
			return _matched;
		}
		set
		{
			if (_matched != value)
			{
				if (_matched = value)
				{
					onMatch.Invoke();
				}
				else
				{
					onUnmatch.Invoke();
				}
			}
		}
	}

	private void Update()
	{
		int num = 0;
		Transform[] array = wheels;
		foreach (Transform transform in array)
		{
			float num2 = Vector3.SignedAngle(transform.up, Vector3.up, transform.right);
			if (num2 < 0f)
			{
				num2 += 360f;
			}
			int num3 = (int)(num2 * (float)symbolCount / 360f);
			if (num3 != wheelSymbols[num++])
			{
				// With onceOnly, the first mismatch after a match disables the component, so
				// onUnmatch fires once and checking stops.
				if (onceOnly && matched)
				{
					base.enabled = false;
				}
				matched = false;
				return;
			}
		}
		matched = true;
	}
}
