/*
 * Tracks a set of boolean slots and fires onActivatedAll once every slot is set. Clearing a slot
 * after that fires onDeativateAgain, unless lockOnFinish has frozen the state. Revert clears all
 * slots without firing anything.
 */
using UltEvents;
using UnityEngine;

#pragma warning disable IDE0090

public sealed class MultiActivationEvent : MonoBehaviour
{
	[SerializeField]
	bool lockOnFinish = true;
	[SerializeField]
	UltEvent onActivatedAll;
	[SerializeField]
	UltEvent onDeativateAgain;
	[SerializeField]
	bool[] state;

	bool finished;

	public void
	Lock()
	{
		lockOnFinish = true;
	}

	public void
	ActivateIndex(
		int index
	)
	{
		if(finished && lockOnFinish)
		{
			return;
		}
		if(state[index])
		{
			return;
		}
		state[index] = true;
		foreach(var element in state)
		{
			if(!element)
			{
				return;
			}
		}
		onActivatedAll.Invoke();
		finished = true;
	}

	public void
	DeactivateIndex(
		int index
	)
	{
		if(finished && lockOnFinish)
		{
			return;
		}
		if(!state[index])
		{
			return;
		}
		state[index] = false;
		// Clearing a slot before all were set is silent; only dropping out of the finished state
		// fires.
		if(!finished)
		{
			return;
		}
		onDeativateAgain.Invoke();
		finished = false;
	}

	public void
	Revert()
	{
		for(var i = 0; i < state.Length; ++i)
		{
			state[i] = false;
		}
		finished = false;
	}
}
