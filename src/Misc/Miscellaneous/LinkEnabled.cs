/*
 * Enables every linked Behaviour when this component is enabled and disables them all when it is
 * disabled.
 */
using UltEvents;
using UnityEngine;

public sealed class LinkEnabled : MonoBehaviour {
	[SerializeField]
	private Behaviour[] links;

	private void OnEnable() {
		foreach(var link in links)
			link.enabled = true;
	}

	private void OnDisable() {
		foreach(var link in links)
			link.enabled = false;
	}
}
