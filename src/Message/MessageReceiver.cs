/*
 * Base for components that listen to a Message asset only while enabled, with OnMessageReceived
 * supplied by subclasses.
 */
using UnityEngine;

public abstract class MessageReceiver : MonoBehaviour {
	[SerializeField]
	private Message message;

	public abstract void OnMessageReceived();

	private string errorMessage => $"No message supplied to receiver {name}; maybe this script is deprecated and can be removed from this object";

	/// <summary>
	/// Registering on enable and unregistering on disable means disabled objects get no calls. A
	/// missing message logs an error and returns instead of throwing.
	/// </summary>
	protected void OnEnable() {
		if(message == null) {
			Debug.LogError(errorMessage);
			return;
		}
		message.RegisterListener(this);
	}

	protected void OnDisable() {
		if(message == null) {
			Debug.LogError(errorMessage);
			return;
		}
		message.UnregisterListener(this);
	}
}
