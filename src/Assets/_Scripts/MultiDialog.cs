using UnityEngine;

/// <summary>
/// Hält die Dialoge eines Objekts und startet den gewählten.
/// </summary>
public sealed class MultiDialog : Translatable
{
	[SerializeField]
	private ParsingDialogData[] dialogs;

	private int index;

	/// <summary>
	/// Liest die Dialogdateien in der aktuellen Sprache.
	/// </summary>
	public override void ReloadText()
	{
		foreach (ParsingDialogData dialog in dialogs)
		{
			dialog.Parse(name);
		}
	}

	/// <summary>
	/// Wählt den Dialog, den der nächste Start zeigt.
	/// </summary>
	public void SetDialog(int index)
	{
		this.index = index;
	}

	public void StartDialog(byte ignore = 0)
	{
		StartDialogIndex(index, new object[0], ignore);
	}

	public void StartDialog(object[] objects, byte ignore = 0)
	{
		StartDialogIndex(index, objects, ignore);
	}

	public void StartDialogIndex(int index)
	{
		StartDialogIndex(index, new object[0]);
	}

	/// <summary>
	/// Startet den Dialog mit dem Index; die Objekte füllen seine Platzhalter, ignore blendet Antworten dieses Typs aus.
	/// Mit autoNext zeigt der nächste Start den folgenden Dialog.
	/// </summary>
	public void StartDialogIndex(int index, object[] objects, byte ignore = 0)
	{
		ParsingDialogData dialog = dialogs[index];
		if (dialog.autoNext && index == this.index && index + 1 < dialogs.Length)
		{
			this.index = index + 1;
		}
		DialogManager.StartDialog(dialog.data, objects, ignore);
	}
}
