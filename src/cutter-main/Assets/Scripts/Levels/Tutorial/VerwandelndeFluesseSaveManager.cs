/*
 * Keeps the list of collected colors, shows their UI entries and records each one under a fixed
 * context in the savegame. Start either fills the first fillColorCount colors once per run,
 * tracked by a static flag, or reloads every color whose index the savegame holds. SaveColor adds
 * a new color and DeleteData clears all of them.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class VerwandelndeFluesseSaveManager : MonoBehaviour
{
	private const uint context = 14;

	[SerializeField] private List<Essence> possibleColors;
	[SerializeField] private CanvasGroupFader fader;
	[SerializeField] private GameObject[] colorUI;
	[SerializeField, Range(0, 6)] uint fillColorCount;

	/// <summary>
	/// Static, so it holds across instances and scene reloads for the rest of the run.
	/// </summary>
	private static bool colorsFilled;
	public List<Essence> colors { get; private set; }

	private void AddColor(uint index)
	{
		fader.shown = true;
		colors.Add(possibleColors[(int)index]);
		// The fader ends hidden once six colors are collected.
		if (colors.Count == 1)
		{
			fader.shown = true;
		}
		else if (colors.Count == 6)
		{
            fader.shown = false;
		}
        colorUI[index].SetActive(true);
        Savegame.self.activated.Add(context, index);
	}

    private void Start()
	{
		colors = new List<Essence>();
		if (!colorsFilled && fillColorCount > 0)
		{
			for (uint i = 0; i < fillColorCount; i++)
			{
				AddColor(i);
			}
			colorsFilled = true;
			return;
		}
		for (uint i = 0; i < (uint)possibleColors.Count; i++)
		{
			if (Savegame.self.activated.Contains(context, i))
			{
				AddColor(i);
			}
		}
	}
	
	public void SaveColor(Essence essence)
	{
		var index = (uint)possibleColors.FindIndex(e => e == essence);
		if (!Savegame.self.activated.Contains(context, index))
		{
			AddColor(index);
		}
	}
	
	public void DeleteData()
	{
		Savegame.self.activated.Clear(context);
		colors.Clear();
		foreach (var obj in colorUI)
		{
			obj.SetActive(false);
		}
	}
}
