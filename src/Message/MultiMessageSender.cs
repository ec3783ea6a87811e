/*
 * Sends each Message in the array, in array order.
 */
using UnityEngine;

public sealed class MultiMessageSender : MonoBehaviour {
	[SerializeField]
	private Message[] messages;

	public void SendMessages() {
		foreach(var message in messages) {
			message.Send();
		}
	}
}
