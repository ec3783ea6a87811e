/*
 * Moves a straw bale through a small state machine driven by the essences of the bale and a
 * magnet, playing matching clips on the bale and wood animators. Activate subscribes CheckProgress
 * to both essence objects' apply events. CheckProgress starts the CheckingProgress coroutine
 * unless one is already running. That coroutine checks the current state and, after each animated
 * transition, waits out the clip and checks the new state, so one call can chain several steps.
 * Reaching Floating fires finishEvent, dropping back to Stuck fires unfinishEvent, and
 * ChangeToFinalState jumps straight to Floating.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class Strohballen2 : MonoBehaviour
{
	private enum StrawState
	{
		Initial,
		Magnet,
		Bridge,
		Stuck,
		Floating
	}

	[SerializeField]
	private EssenceObject strawEssence;

	[SerializeField]
	private EssenceObject magnetEssence;

	[SerializeField]
	private Animator strawAnimator;

	[SerializeField]
	private Animator woodAnimator;

	[SerializeField]
	private global::Essence essenceMetal;

	[SerializeField]
	private global::Essence essenceStraw;

	[SerializeField]
	private global::Essence essenceWood;

	[SerializeField]
	private global::Essence essenceStone;

	[SerializeField]
	private UltEvent finishEvent;

	[SerializeField]
	private UltEvent unfinishEvent;

	private StrawState state;

	private bool checkingProgress;

	public bool attacked { get; set; }

	public void Activate()
	{
		strawEssence.applyEvent += CheckProgress;
		magnetEssence.applyEvent += CheckProgress;
	}

	public void CheckProgress()
	{
		if (!checkingProgress)
		{
			StartCoroutine(CheckingProgress());
		}
	}

	private IEnumerator CheckingProgress()
	{
		// The flag keeps a second trigger from starting a parallel run while clips play. A trigger
		// during that time is not queued, but the loop rechecks the essences after every wait.
		checkingProgress = true;
		StrawState step = state;
		bool advance = true;
		while (advance)
		{
			advance = false;
			switch (step)
			{
			case StrawState.Initial:
				if (!attacked || strawEssence.currentEssence != essenceMetal || magnetEssence.currentEssence != essenceMetal)
				{
					break;
				}
				strawAnimator.Play("RollingToMagnet");
				woodAnimator.Play("pull");
				state = StrawState.Magnet;
				// The one-frame wait lets the animator switch to the clip just played, so the
				// length read next belongs to that clip.
				yield return null;
				yield return new WaitForSeconds(strawAnimator.GetCurrentAnimatorStateInfo(0).length);
				step = StrawState.Magnet;
				advance = true;
				break;
			case StrawState.Magnet:
				// The bale stays at the magnet while both are still metal, and changing either one
				// rolls it on to Bridge.
				if (strawEssence.currentEssence == essenceMetal && magnetEssence.currentEssence == essenceMetal)
				{
					break;
				}
				strawAnimator.Play("RollingFromMagnet");
				woodAnimator.Play("roll");
				state = StrawState.Bridge;
				yield return null;
				yield return new WaitForSeconds(strawAnimator.GetCurrentAnimatorStateInfo(0).length);
				step = StrawState.Bridge;
				advance = true;
				break;
			case StrawState.Bridge:
				// Stone is checked before a renewed magnet pull, so a stone bale always falls,
				// even when attacked.
				if (strawEssence.currentEssence == essenceStone)
				{
					strawAnimator.Play("FallingFromBridge");
					woodAnimator.Play("break");
					state = StrawState.Stuck;
					yield return null;
					yield return new WaitForSeconds(strawAnimator.GetCurrentAnimatorStateInfo(0).length);
					step = StrawState.Stuck;
					advance = true;
				}
				else if (attacked && strawEssence.currentEssence == essenceMetal && magnetEssence.currentEssence == essenceMetal)
				{
					strawAnimator.Play("RollingToMagnetPartial");
					woodAnimator.Play("pull_partial");
					state = StrawState.Magnet;
					yield return null;
					yield return new WaitForSeconds(strawAnimator.GetCurrentAnimatorStateInfo(0).length);
					step = StrawState.Magnet;
					advance = true;
				}
				break;
			case StrawState.Stuck:
				// Stuck and Floating only toggle on whether the bale is straw or wood and do not
				// set advance, so the loop ends after them.
				if (strawEssence.currentEssence == essenceStraw || strawEssence.currentEssence == essenceWood)
				{
					strawAnimator.Play("SwimmingOnRiver");
					state = StrawState.Floating;
					finishEvent.Invoke();
				}
				break;
			case StrawState.Floating:
				if (strawEssence.currentEssence != essenceStraw && strawEssence.currentEssence != essenceWood)
				{
					strawAnimator.Play("StuckInRiver");
					state = StrawState.Stuck;
					unfinishEvent.Invoke();
				}
				break;
			}
		}
		checkingProgress = false;
	}

	public void ChangeToFinalState()
	{
		StartCoroutine(ReallyChangeToFinalState());
	}

	private IEnumerator ReallyChangeToFinalState()
	{
		// Waits for the next fixed update before hiding the wood object and switching the bale to
		// wood without blinking.
		yield return Utilities.yieldFixedUpdate;
		woodAnimator.gameObject.SetActive(value: false);
		strawEssence.TryChangeEssence(essenceWood, blink: false);
		strawAnimator.Play("SwimmingOnRiver");
		state = StrawState.Floating;
		finishEvent.Invoke();
	}
}
