/*
 * A two-choice prompt that cannot be closed with the usual close action and does not pause the
 * game. Selection starts on No, and the Yes option stays gray and cannot be confirmed until a
 * delayed callback enables it. Up and Down move between the two options. Confirm either loads the
 * serialized initial savegame through the fader or closes this menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class SecurityMenu : AbstractMenu
{
	[SerializeField] private Fader fader;
	[SerializeField] private GameObject yesSelection;
	[SerializeField] private GameObject noSelection;
	[SerializeField] private WaveSwitcher yesSwitcher;
	[SerializeField] private WaveSwitcher noSwitcher;
	[SerializeField] private TextMeshProUGUI yesText;
	[SerializeField] private Savegame initialState;

	private Selection selection;
	private bool allowYes;

	public override sealed bool isCloseable => false;
	protected override sealed bool pauseGame => false;

	private enum Selection
	{
		Yes,
		No
	}

	protected override void ResetSelection()
	{
		selection = Selection.No;
		allowYes = false;

		// Until this callback runs after the given delay of 3, Confirm on Yes returns false. The
		// redraw afterwards turns the Yes text from gray to black.
		Utilities.InvokeDelayed(this, delegate
		{
			allowYes = true;
			RecalculateImages();
		}, 3);
	}

	protected override sealed void RecalculateImages()
	{
		yesSelection.SetActive(selection == Selection.Yes);
		yesSwitcher.open = selection == Selection.Yes;

		noSelection.SetActive(selection == Selection.No);
		noSwitcher.open = selection == Selection.No;

		yesText.color = allowYes ? Color.black : Color.gray;
	}

	public override sealed bool Confirm()
	{
		switch (selection)
		{
			case Selection.Yes:
				if (!allowYes)
				{
					return false;
				}

				fader.LoadState(initialState);
				break;
			case Selection.No:
				CloseSingle();
				break;
		}

		return true;
	}

	public override sealed bool Down()
	{
		// Returns false when the selection is already on No, so the caller can tell that nothing
		// changed; Up does the same for Yes.
		if (selection == Selection.No)
		{
			return false;
		}

		selection = Selection.No;

		RecalculateImages();
		return true;
	}

	public override sealed bool Up()
	{
		if (selection == Selection.Yes)
		{
			return false;
		}

		selection = Selection.Yes;
		RecalculateImages();

		return true;
	}
}
