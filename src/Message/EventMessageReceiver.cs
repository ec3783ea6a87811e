/*
 * Receiver that answers each Send of its Message by invoking an inspector-configured UltEvent.
 */
using UltEvents;
using UnityEngine;

public sealed class EventMessageReceiver : MessageReceiver {
	[SerializeField]
	private UltEvent reaction;

	public override void OnMessageReceived() {
		reaction.Invoke();
	}
}
