/*
 * Shows the child at the chosen index and hides the one shown before, which starts as child 0.
 */
using UnityEngine;

public sealed class InputActive : InputDisplay<int>
{
	private int currentIndex;

	protected sealed override void SetIcon(int index)
	{
		base.transform.GetChild(this.currentIndex).gameObject.SetActive(false);
		this.currentIndex = index;
		base.transform.GetChild(this.currentIndex).gameObject.SetActive(true);
	}
}
