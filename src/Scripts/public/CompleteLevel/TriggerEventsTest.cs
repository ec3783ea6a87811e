/*
 * Fires enter and leave events for this trigger. playerOnly filters to players, singleTrigger
 * fires on every crossing instead of counting occupants, and onceOnly stops all events after the
 * first leave.
 */
using UltEvents;
using UnityEngine;

#pragma warning disable IDE0090

public sealed class
	TriggerEventsTest
	:
	MonoBehaviour
{
	[SerializeField]
	bool playerOnly = true;
	[SerializeField]
	bool singleTrigger;
	[SerializeField]
	bool onceOnly = true;
	[SerializeField]
	UltEvent enter;
	[SerializeField]
	UltEvent leave;

	uint enterCount;
	bool finished;

	void EventTrigger(
		Collider col,
		bool entering
	)
	{
		if(finished)
		{
			return;
		}
		var player = col.GetComponentInParent<Entity>() as Player;
		if(playerOnly)
		{
			// A collider without a Player in its parents fails the null check and returns here.
			if(!player || !PlayerInfo.IsPlayer(player))
			{
				return;
			}
		}
		if(singleTrigger)
		{
			if (entering)
			{
				enter.Invoke();
			}
			else
			{
				leave.Invoke();
				if(onceOnly)
				{
					finished = true;
				}
			}
		}
		else
		{
			if (entering)
			{
				// Example: two players enter, and the count goes 0 to 1 and fires enter, then 1 to
				// 2 and stays quiet. Leaving takes it 2 to 1 quietly, then 1 to 0 fires leave.
				if (enterCount++ == 0)
				{
					enter.Invoke();
				}
			}
			else if (--enterCount == 0)
			{
				leave.Invoke();
				if(onceOnly)
				{
					finished = true;
				}
			}
		}
	}

	void OnTriggerEnter(
		Collider col
	)
	{
		EventTrigger(col, true);
	}

	void OnTriggerExit(
		Collider col
	)
	{
		EventTrigger(col, false);
	}
}
