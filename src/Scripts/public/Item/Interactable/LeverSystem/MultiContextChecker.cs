/*
 * For each context whose preContext is already in the savegame's activated set, activates its
 * contextOutcome. A single save is then scheduled after the whole list has been processed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

#pragma warning disable IDE0090

public sealed class MultiContextChecker : MonoBehaviour
{
	[Serializable]
	private class Item
	{
		[SerializeField]
		public ActivationIndex preContext = default;
		[SerializeField]
		public ActivationIndex contextOutcome = default;
	}

	[SerializeField]
	List<Item> contexts = new List<Item>();

	public void
	Invoke()
	{
		foreach(var item in contexts)
		{
			if(!Savegame.self.activated.Contains(item.preContext))
			{
				continue;
			}
			Savegame.Activate(item.contextOutcome);
		}
		PlayerInfo.ScheduleSave();
	}
}
