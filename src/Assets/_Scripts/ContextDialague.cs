using System;
using UnityEngine;
using UltEvents;
using UnityEngine.Playables;

/// <summary>
/// Verwaltet den Dialog, der abhängig vom Kontext und vom Fortschritt gestartet oder gewählt wird.
/// </summary>
public sealed class ContextDialogue : ManualAction
{
	/// <summary>
	/// Pairs a value to compare (count) with the dialog index to use when it matches.
	/// </summary>
	[Serializable]
	public struct Statements
	{
		public int index;
		public int count;
	}

	[SerializeField]
	private uint context;
	[SerializeField]
	private int progress;

	[SerializeField]
	private MultiDialog dialog;
	[SerializeField]
	private UltEvent activateEvent;
	[SerializeField]
	private Statements[] contextStatements;
	[SerializeField]
	private Statements[] progressStatements;
	[SerializeField]
	private Statements[] spezificStatements;
 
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
	protected override void Trigger(Player player)
	{
		StartDialog();
	}

	/// <summary>
	/// Startet den Dialog basierend auf dem aktuellen Kontext.
	/// </summary>
	public void StartDialog()
	{
		activateEvent.Invoke();
		// The number of activated entries for this context is the dialog's only argument.
		byte count = Savegame.self.activated.Count(context);
		dialog.StartDialog(new object[] { count });
	}

	public void SetDialogIfContextReached(int indexElse)
    {
		byte count = Savegame.self.activated.Count(context);
		// The first entry whose count equals the activated count wins. If none matches, indexElse
		// is used.
		for (int i = 0; i < contextStatements.Length; i++)
		{
			if (contextStatements[i].count == count)
			{
				dialog.SetDialog(contextStatements[i].index);
				return;
			}
		}
		dialog.SetDialog(indexElse);
	}

	public void SetDialogProgress(int indexElse)
	{
		// The field progress is a slot in Savegame.progress. This local byte holds the value
		// stored there.
		byte progress = Savegame.self.progress[this.progress];
		for (int i = 0; i < progressStatements.Length; i++)
		{
			if (progressStatements[i].count == progress)
			{
				dialog.SetDialog(progressStatements[i].index);
				return;
			}
		}
		dialog.SetDialog(indexElse);
	}

	public void SetDialogForSpezificContext(int indexElse)
	{
		byte progress = Savegame.self.progress[this.progress];
		uint[] tmp = Savegame.self.activated.Indices(context);
		// The stored progress is a 1-based position into the activated indices. Zero, or a value
		// past the end, falls back to indexElse. Progress 2 compares against tmp[1].
		if (progress == 0 || tmp.Length < progress)
		{
			dialog.SetDialog(indexElse);
			return;
		}
		for (int i = 0; i < spezificStatements.Length; i++)
		{
			if (spezificStatements[i].count == tmp[progress - 1])
			{
				dialog.SetDialog(spezificStatements[i].index);
				return;
			}
		}
		dialog.SetDialog(indexElse);
	}

	public void IncreaseProgress()
	{
		// The slot is a byte, so 255 plus one wraps to 0.
		Savegame.self.progress[progress] += 1;
	}

	public void StartDialogIf(int progress)
    {
		// Starts the dialog only when the stored progress equals the argument exactly.
		if (Savegame.self.progress[this.progress] != progress)
			return;
		activateEvent.Invoke();
		byte count = Savegame.self.activated.Count(context);
		dialog.StartDialog(new object[] { count });
	}
}
