/*
 * Tracks three dialogs, numbered 0 to 2, in the savegame, with one record set marking a dialog as
 * unlocked and another marking it as told. Awake rebuilds the dialog and done objects from those
 * records. SetBool unlocks a dialog and shows it, and BoolToFalse hides it and marks it told.
 * InvokeEvent and CheckForNewStory choose events by which dialogs are unlocked but not yet told.
 */
using UnityEngine;
using UltEvents;
using UnityEngine.SceneManagement;
using TMPro;

public sealed class LuxDialogs : MonoBehaviour {

	/// <summary>
	/// Savegame context ids: each dialog index is stored under both contexts, so its unlocked and
	/// told states are kept apart.
	/// </summary>
	const uint talkContext = 30;
	const uint toldContext = 31;

	const uint house = 0;
	const uint waage = 1;
	const uint tonne = 2;
	
	public UltEvent waageD;
	public UltEvent tonneD;
	public UltEvent houseD;

	public UltEvent endEvent;
	public UltEvent noNewStoryEvent, newStoryEvent;

	public GameObject houseDialog, tonneDialog, waageDialog;
	public GameObject houseDone, tonneDone, waageDone;

	/// <summary>
	/// True only for an index that SetBool has unlocked and BoolToFalse has not yet marked told.
	/// </summary>
	static bool MayTalk (uint index) {
		return GetTalk (index) && !GetTold (index);
	}

	static bool GetTalk (uint index) {
		return Savegame.self.activated.Contains (talkContext, index);
	}

	static void SetTalk (uint index) {
		// The index is stored as a byte, so only 0 to 255 are kept as given.
		Savegame.Activate (talkContext, (byte)index);
	}

	static bool GetTold (uint index) {
		return Savegame.self.activated.Contains (toldContext, index);
	}

	static void SetTold (uint index) {
		Savegame.Activate (toldContext, (byte)index);
	}

	static uint GetCount () {
		return Savegame.self.activated.Count (toldContext);
	}

	void Awake () {
		if (GetTalk (house)) {
			houseDialog.SetActive (true);
		}
		if (GetTalk (waage)) {
			waageDialog.SetActive (true);
		}
		if (GetTalk (tonne)) {
			tonneDialog.SetActive (true);
		}
		if (GetTold (house)) {
			houseDone.SetActive (true);
		}
		if (GetTold (waage)) {
			waageDone.SetActive (true);
		}
		if (GetTold (tonne)) {
			tonneDone.SetActive (true);
		}
	}

	public void SetBool (int index) {
		// A negative int wraps to a large uint that matches no case below, but SetTalk still
		// records it.
		SetBool ((uint)index);
	}
	
	public void SetBool (uint index) {
		SetTalk (index);
		switch (index) {
		case house:
			houseDialog.SetActive (true);
			break;
		case waage:
			waageDialog.SetActive (true);
			break;
		case tonne:
			tonneDialog.SetActive (true);
			break;
		}
	}

	public void BoolToFalse (int index) {
		BoolToFalse ((uint)index);
	}

	public void BoolToFalse (uint index) {
		switch (index) {
		case house:
			houseDialog.SetActive (false);
			break;
		case waage:
			waageDialog.SetActive (false);
			break;
		case tonne:
			tonneDialog.SetActive (false);
			break;
		}
	
		SetTold (index);
		// The count covers every told entry. A count of 2 returns here, and from 3 on endEvent
		// fires on every call.
		if (GetCount () < 3) {
			return;
		}
		
		endEvent.Invoke ();
	}

	public void InvokeEvent () {
		// Only the first eligible dialog, checked in the order house, waage, tonne, raises its
		// event on each call.
		if (MayTalk (house)) {
			houseD.Invoke ();
		} else if (MayTalk (waage)) {
			waageD.Invoke ();
		} else if (MayTalk (tonne)) {
			tonneD.Invoke ();
		}
	}

	public void CheckForNewStory () {
		if (MayTalk (house) || MayTalk (waage) || MayTalk (tonne)) {
			newStoryEvent.Invoke ();
		} else {
			noNewStoryEvent.Invoke ();
		}
	}

}
