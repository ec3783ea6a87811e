/*
 * Sends its Message asset on request, doing nothing when no asset is assigned.
 */
using UnityEngine;

public sealed class MessageSender : MonoBehaviour {
	[SerializeField]
	private Message message;

	public void SendMessage() {
		if(!message)
			return;
		message.Send();
	}
}
