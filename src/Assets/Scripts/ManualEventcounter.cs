using UnityEngine;
using UltEvents;

public sealed class ManualEventcounter : ManualAction {
	
	[SerializeField]
	UltEvent triggerEvent;

	[SerializeField]
	UltEvent activateEvent, deactivateEvent;

	[SerializeField]
	int counter;

	/// <summary>
	/// Ignores the player and only fires triggerEvent.
	/// </summary>
	protected sealed override void Trigger (Player player) {
		triggerEvent.Invoke ();
	}

	protected sealed override void OnActivate () {
		activateEvent.Invoke ();
	}
	
	protected sealed override void OnDeactivate () {
		deactivateEvent.Invoke ();
		// After AddToCouter has run at least once, deactivating with autoDisable set turns this
		// component back on.
		if (autoDisable && counter > 0) {
			enabled = true;
		}
	}

	public void AddToCouter () {
		counter += 1;
	}
}
