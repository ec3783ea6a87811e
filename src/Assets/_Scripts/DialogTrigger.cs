using UnityEngine;
using UltEvents;
using UnityEngine.Playables;

/// <summary>
/// Startet den zugewiesenen Dialog.
/// </summary>
public sealed class DialogTrigger : ManualAction
{
	[SerializeField]
	private MultiDialog dialog;
	[SerializeField]
	private UltEvent activateEvent;
	[SerializeField]
	private byte ignore;

	/// <summary>
	/// Initialisiert den Dialog, wenn er nicht bereits zugewiesen ist.
	/// </summary>
	protected sealed override void Init()
	{
		if (!dialog)
		{
			dialog = GetComponent<MultiDialog>();
		}
	}

	/// <summary>
	/// Wird aufgerufen, wenn der Spieler die Aktion auslöst.
	/// </summary>
	/// <param name="player">Der Spieler, der die Aktion auslöst.</param>
	protected sealed override void Trigger(Player player)
	{
		StartDialog();
	}

	/// <summary>
	/// Startet den Dialog.
	/// </summary>
	public void StartDialog()
	{
		// The event fires even when no dialog is assigned or found.
		activateEvent.Invoke();
		if(dialog)
			dialog.StartDialog(ignore);
	}
}
