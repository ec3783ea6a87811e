/*
 * Divides the wheel's rotation about its right axis into equal sectors, one per Events entry. When
 * the sector changes, it fires the old entry's stopEvent and the new one's startEvent.
 */
using System;
using UltEvents;
using UnityEngine;

public sealed class WheelEvents : MonoBehaviour
{
	[Serializable]
	public struct Events
	{
		public UltEvent startEvent;

		public UltEvent stopEvent;
	}

	[SerializeField]
	private Transform wheel;

	[SerializeField]
	private Events[] wheelEvents;

	private int lastIndex = -1;

	private int symbolCount => wheelEvents.Length;

	private void Awake()
	{
		if (wheel == null)
		{
			wheel = base.transform;
		}
	}

	private void Update()
	{
		float num = Vector3.SignedAngle(wheel.up, Vector3.up, wheel.right);
		// SignedAngle returns -180 to 180; adding 360 to negatives maps this to 0 up to 360.
		if (num < 0f)
		{
			num += 360f;
		}
		// For example, 4 entries and 100 degrees give (int)(100 * 4 / 360) = 1.
		int num2 = (int)(num * (float)symbolCount / 360f);
		if (num2 != lastIndex)
		{
			if (lastIndex != -1)
			{
				wheelEvents[lastIndex].stopEvent.Invoke();
			}
			wheelEvents[num2].startEvent.Invoke();
			lastIndex = num2;
		}
	}
}
