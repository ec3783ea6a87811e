/*
 * Manual action that raises inspector events on trigger, activate and deactivate. Subclasses can
 * extend only TriggerMore, because the other overrides are sealed.
 */
using UnityEngine;
using UltEvents;

public class ManualEvent : ManualAction {
	
	[SerializeField]
	UltEvent triggerEvent;

	[SerializeField]
	UltEvent activateEvent, deactivateEvent;

	protected sealed override void Trigger (Player player) {
		triggerEvent.Invoke ();
		TriggerMore (player);
	}

	protected virtual void TriggerMore (Player player) {

	}

	protected sealed override void OnActivate () {
		activateEvent.Invoke ();
	}
	
	protected sealed override void OnDeactivate () {
		deactivateEvent.Invoke ();
	}
	
}
