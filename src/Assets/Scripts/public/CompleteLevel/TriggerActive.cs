/*
 * Toggles two groups of objects by player presence in this trigger: objects are shown and
 * alternatives hidden while at least one player is inside, and the reverse otherwise. A count of
 * players inside makes only the first entry and the last exit switch the groups.
 */
using UnityEngine;

#pragma warning disable IDE0090

public sealed class
	TriggerActive
	:
	MonoBehaviour
{
	[SerializeField]
	GameObject[] objects = default;
	[SerializeField]
	GameObject[] alternatives = default;

	uint players;

	void SetObjectsActive(
		bool active
	)
	{
		foreach(var item in objects)
		{
			item.SetActive(active);
		}
		foreach(var item in alternatives)
		{
			item.SetActive(!active);
		}
	}

	void Awake(
	)
	{
		SetObjectsActive(false);
	}

	void OnTriggerEnter(
		Collider col
	)
	{
		var player = col.GetComponentInParent<Entity>() as Player;
		if(!PlayerInfo.IsPlayer(player))
		{
			return;
		}
		if(players++ == 0)
		{
			SetObjectsActive(true);
		}
	}

	void OnTriggerExit(
		Collider col
	)
	{
		var player = col.GetComponentInParent<Entity>() as Player;
		if(!PlayerInfo.IsPlayer(player))
		{
			return;
		}
		if(--players == 0)
		{
			SetObjectsActive(false);
		}
	}
}
