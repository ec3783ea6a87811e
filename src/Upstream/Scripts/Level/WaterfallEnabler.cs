/*
 * Switches between two waterfalls by enabling each one's renderer and collider. Inner is shown
 * only when coming from None, and a refused Inner request is not stored. Outer shows the outer
 * waterfall and hides the inner one if that was showing. None only records the value and hides
 * nothing.
 */
using UnityEngine;

public sealed class WaterfallEnabler : MonoBehaviour
{
	public enum State
	{
		None,
		Inner,
		Outer
	}

	private State state;

	[SerializeField]
	private GameObject innerWaterfall;

	[SerializeField]
	private GameObject outerWaterfall;

	public void SetState(int state)
	{
		switch ((State)state)
		{
		case State.Inner:
			if (this.state != State.None)
			{
				return;
			}
			innerWaterfall.GetComponent<Renderer>().enabled = true;
			innerWaterfall.GetComponent<Collider>().enabled = true;
			break;
		case State.Outer:
			if (this.state == State.Inner)
			{
				innerWaterfall.GetComponent<Renderer>().enabled = false;
				innerWaterfall.GetComponent<Collider>().enabled = false;
			}
			outerWaterfall.GetComponent<Renderer>().enabled = true;
			outerWaterfall.GetComponent<Collider>().enabled = true;
			break;
		}
		this.state = (State)state;
	}
}
