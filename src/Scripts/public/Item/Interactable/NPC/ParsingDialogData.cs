using System;
using UnityEngine;

#pragma warning disable IDE0090

/// <summary>
/// Holds a dialog path and flags; Parse fills data from path with the given name and discards the
/// result.
/// </summary>
[Serializable]
public sealed class ParsingDialogData
{
	public string path = "";
	public bool autoNext;
	public DialogData data;

	public void Parse(
		string name
	)
	{
		_ = data.Parse(path, name);
	}
}
