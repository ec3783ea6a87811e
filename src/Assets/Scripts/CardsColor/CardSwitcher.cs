/*
 * Plays a card animation on attack and, halfway through the clip, moves the card's EssenceObject
 * to the next essence in the array, wrapping around. In manual mode an attack locks further
 * attacks until the clip has played. In autoSwitch mode, a loop started in Start waits checkDelay,
 * waits while applyingEssence is set, asks cardsController to check the solution and then triggers
 * an attack itself.
 */
using System.Collections;
using UnityEngine;

public sealed class CardSwitcher : MonoBehaviour
{
	public bool autoSwitch;
	public bool attackable = true;
	#pragma warning disable 649
	[SerializeField] private float checkDelay;
	[SerializeField] private string cardAnimName;
	[SerializeField] GameObject card;
	[SerializeField] Essence[] essences;
	[SerializeField] AutoSwitchCardsController cardsController;
	#pragma warning restore 649
    private int currentEssenceIndex = 0;
    public bool applyingEssence { get; set; }

	private void Start()
	{
		if (autoSwitch)
		{
			StartCoroutine(AutoSwitchEssence(checkDelay));
		}
	}

	public void OnAttack()
	{
		// In autoSwitch mode the attackable lock is ignored.
		if (!attackable && !autoSwitch)
		{
			return;
		}
		if (!autoSwitch)
		{
			attackable = false;
		}
		GetComponent<Animator>().Play(cardAnimName);
		StartCoroutine(GetClipLengthAndEnableAttack());
	}

    private IEnumerator SwitchMaterial(float delay)
    {
        yield return new WaitForSeconds(delay);
		// With three essences the index goes 0, 1, 2, then back to 0.
		int nextEssenceIndex = currentEssenceIndex + 1;
		if (nextEssenceIndex >= essences.Length)
		{
			nextEssenceIndex = 0;
		}
		card.GetComponent<EssenceObject>().TryChangeEssence(essences[nextEssenceIndex], false);//Because we don't need a Win check
		currentEssenceIndex = nextEssenceIndex;
    }

	private IEnumerator EnableAttack(float delay)
	{
		yield return new WaitForSeconds(delay);
		attackable = true;
	}

	private IEnumerator GetClipLengthAndEnableAttack()
	{
		// Waiting to the end of the frame lets the Animator enter the played state before the clip
		// length is read.
		yield return new WaitForEndOfFrame();
		float clipLength = GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length;
		if (!autoSwitch)
		{
			StartCoroutine(EnableAttack(clipLength));
		}
		StartCoroutine(SwitchMaterial(clipLength / 2f));
	}

	private IEnumerator AutoSwitchEssence(float checkDelay)
	{
		while (autoSwitch)
		{
			yield return new WaitForSeconds(checkDelay);
			// While applyingEssence is set, the loop waits frame by frame, so the check never runs
			// during a change.
			while (applyingEssence)
			{
				yield return null;
			}
			if (cardsController)
			{
				cardsController.CheckSolution();
			}
			StartCoroutine(DelayOnAttack());
		}
	}

	private IEnumerator DelayOnAttack()
	{
		yield return new WaitForSeconds(0.1f);//We need this to be executed on the next frame or so
		OnAttack();
	}
}
