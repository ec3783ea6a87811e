/*
 * Each instance adds itself to a shared static list in Awake, so other code can later call OnStart
 * on all of them.
 */
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class DelayedStartEvent : MonoBehaviour {
	/// <summary>
	/// Entries are added here and never removed by this class.
	/// </summary>
	public static List<DelayedStartEvent> startEvents = new List<DelayedStartEvent>();

	[SerializeField]
	private UltEvent onStart;

	private void Awake() {
		startEvents.Add(this);
	}

	public void OnStart() {
		onStart.Invoke();
	}
}
