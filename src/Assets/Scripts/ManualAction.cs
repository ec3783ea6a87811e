/*
 * Base for objects the player triggers with the Talk action. Activate parks the player's action
 * button at buttonLocation and swaps the Talk call for one that runs CallTrigger, keeping the
 * earlier call so that Deactivate can restore it. CallTrigger runs the subclass's Trigger,
 * optionally behind a fade, and can disable the component afterwards. Subclasses supply Trigger
 * and may override the Init, CanActivate, OnActivate and OnDeactivate hooks.
 */
using System.Collections;
using UnityEngine;

public abstract class ManualAction : MonoBehaviour {
	public bool autoPlay;
	public bool autoDisable;

	Player.Action activationAction = Player.Action.Talk;
	[SerializeField]
	OffsetTransform buttonLocation;
	[SerializeField]
	protected bool fade;
	[SerializeField]
	bool playOnStart;

	Player.ActionCall defaultCall;

	protected abstract void Trigger (Player player);

	public void SetAutoPlay (bool value) {
		autoPlay = value;
	}
	
	void Awake () {
		// Falls back to this object's own transform, so Activate has an anchor for the button.
		if (!buttonLocation.transform) {
			buttonLocation.transform = transform;
		}
		Init ();
	}

	protected virtual void Init () {

	}

	protected IEnumerator Start () {
		Utilities.SetLayer (gameObject, "PlayerTriggerable", true);
		// Lets the remaining Start calls of this frame run before the optional start trigger.
		yield return new WaitForEndOfFrame ();
		if (playOnStart) {
			Trigger (PlayerInfo.GetMainPlayer ());
		}
	}

	public bool canActivate {
		get {
			// Refuses while an apply is pending, while the player is blocked, while this component
			// is disabled, or when the subclass says no.
			if (PlayerInfo.applying > 0) {
				return false;
			} else if (PlayerInfo.blocked) {
				return false;
			} else if (!enabled) {
				return false;
			} else if (!CanActivate ()) {
				return false;
			}

			return true;
		}
	}

	public void CallTrigger () {
		Player player = PlayerInfo.GetMainPlayer ();
		
		if (fade) {
			// With fade on, Trigger runs from the fade callback. The disabling and OnActivate
			// below do not wait for it.
			PlayerInfo.Fade (
				delegate {
					Trigger (player);
				});
		} else {
			Trigger (player);
		}

		if (autoDisable) {
			// Disabling also runs OnDisable, which removes this action from PlayerTrigger.actions.
			enabled = false;
		}

		OnActivate ();
	}

	public void Leave () {
		OnDeactivate ();
	}

	protected void OnDisable () {
		PlayerTrigger.actions.Remove (this);
	}
	
	protected virtual bool CanActivate () {
		return true;
	}

	void PlayerAction (PlayerInfo.Data playerData) {
		CallTrigger ();
	}

	public void Activate () {
		PlayerInfo.Data playerData = PlayerInfo.GetPlayer ();
		
		PseudoParent actionButton = playerData.actionButton;
		actionButton.SetParent (buttonLocation);
		actionButton.gameObject.SetActive (true);
		
		// Keeps the previously bound call so that Deactivate can put it back.
		defaultCall = playerData.player.SwitchAction (activationAction, delegate {
			PlayerAction (playerData);
		}, null);

		OnActivate ();
	}

	protected virtual void OnActivate () {

	}

	public void Deactivate () {
		PlayerInfo.Data playerData = PlayerInfo.GetPlayer ();

		PseudoParent actionButton = playerData.actionButton;
		// Expects an earlier Activate to have filled defaultCall, and restores that call's start
		// and end handlers.
		defaultCall = playerData.player.SwitchAction (activationAction, defaultCall.onStart, defaultCall.onEnd);
		actionButton.gameObject.SetActive (false);
		OnDeactivate ();
	}

	protected virtual void OnDeactivate () {

	}
	
}
