/*
 * ScriptableObject channel: receivers register with it, and Send calls every registered receiver's
 * OnMessageReceived.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName ="ScriptableObjects/Message")]
public sealed class Message : ScriptableObject {
	private List<MessageReceiver> receivers = new List<MessageReceiver>();

	public void Send() {
		// Iterating backwards lets a receiver unregister itself during its callback without the
		// removal shifting receivers not yet called.
		for(int i = receivers.Count - 1; i >= 0; i--)
			receivers[i].OnMessageReceived();
	}

	public void RegisterListener(MessageReceiver listener) {
		// The Contains check keeps each receiver listed once, so it is called once per Send.
		if(!receivers.Contains(listener))
			receivers.Add(listener);
	}

	public void UnregisterListener(MessageReceiver listener) {
		if(receivers.Contains(listener))
			receivers.Remove(listener);
	}
}
