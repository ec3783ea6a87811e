/*
 * Passes the Player whose collider enters or leaves this trigger to the enter or leave event, but
 * only while both this component and that player are active and enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class PlayerEventTrigger : MonoBehaviour {

	[Serializable]
	public sealed class PlayerEvent : UltEvent<Player> { }

	[SerializeField]
	private PlayerEvent enter, leave;

	private IEnumerator Start(){
		yield return null;
	}

	private void Invoke(Collider col, PlayerEvent ev) {
		// The as-cast turns any non-player Entity into null, which is then ignored.
		var player = col.GetComponentInParent<Entity>() as Player;
		if(player == null)
			return;
		if(player.isActiveAndEnabled)
			ev.Invoke(player);
	}

	private void OnTriggerEnter(Collider col) {
        // Unity still sends trigger messages to disabled components, so this check is what
        // silences the events while disabled.
        if(!isActiveAndEnabled)
            return;
		Invoke(col, enter);
	}

	private void OnTriggerExit(Collider col) {
        if(!isActiveAndEnabled)
            return;
		Invoke(col, leave);
	}
}
