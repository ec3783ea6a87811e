/*
 * Follows followref until delay physics steps have passed. It then starts both waterfall
 * animations and switches to a fixed mode that counts steps, disables its own animator at 580 and
 * turns toward the main player from 550 onward.
 */
using UnityEngine;

public sealed class StaticCam : MonoBehaviour
{
	[SerializeField] private GameObject followref;
	[SerializeField] private int fixedcam;
	public int delay;
	[SerializeField] private Animator animator;
	[SerializeField] private Animator ownanim;
	[SerializeField] private GameObject camparent;

	public void AnimateParent()
	{
		animator.Play("camerawaterfall");
		ownanim.Play("rotationwaterfall");
	}

	private void FixedUpdate()
	{
		// Setting delay to −1 after it reaches 0 makes the switch happen once. A delay that starts
		// negative never triggers it.
		if(delay > 0)
		{
			delay--;
		}

		if(delay == 0)
		{
			AnimateParent();
			fixedcam = 1;
			delay = -1;
		}

		// A fixedcam of 0 means follow mode; any other value is the step counter of fixed mode.
		if((fixedcam == 0f))
		{
			transform.position = followref.transform.position;
			return;
		}

		fixedcam++;

		if(fixedcam == 580f)
		{
			ownanim.enabled = false;
		}

		if(fixedcam >= 550f)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so a step of 0.02 turns
			// 5% of the remaining angle toward the player each step.
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(PlayerInfo.GetMainPlayer().transform.position - transform.position), Time.deltaTime * 2.5f);
		}
	}
}
