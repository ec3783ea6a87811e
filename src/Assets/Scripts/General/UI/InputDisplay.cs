/*
 * Keeps the active control scheme in a single static value and makes every initialized display
 * show icons for it. InputDisplay<T> maps each scheme to an OverrideList and passes the chosen
 * value to SetIcon. Displays refresh on Start, on every scheme change and on ReloadText.
 */
using System;
using UnityEngine;

public abstract class InputDisplay : Translatable
{
	private static InputType inputType;

	private bool initialized;

	protected abstract void SetKeyboardInput();

	protected abstract void SetPlayStationInput();

	protected abstract void SetSwitchInput();

	protected abstract void SetXBoxInput();

	public static void SetInputType(string controlScheme)
	{
		// Null or unknown scheme names keep the current type.
		InputType inputType = InputDisplay.inputType;
		if (controlScheme != null)
		{
			if (!(controlScheme == "Keyboard"))
			{
				if (!(controlScheme == "PlayStation"))
				{
					if (!(controlScheme == "Switch"))
					{
						if (controlScheme == "XBox")
						{
							inputType = InputType.XBox;
						}
					}
					else
					{
						inputType = InputType.Switch;
					}
				}
				else
				{
					inputType = InputType.PlayStation;
				}
			}
			else
			{
				inputType = InputType.Keyboard;
			}
		}
		if (inputType == InputDisplay.inputType)
		{
			return;
		}
		InputDisplay.inputType = inputType;
		// The search includes inactive objects. Displays whose Start has not run are skipped,
		// since Start refreshes them itself.
		foreach (InputDisplay inputDisplay in UnityEngine.Object.FindObjectsOfType<InputDisplay>(true))
		{
			if (inputDisplay.initialized)
			{
				inputDisplay.RefreshInput();
			}
		}
	}

	protected void Start()
	{
		this.initialized = true;
		this.RefreshInput();
	}

	private void RefreshInput()
	{
		switch (InputDisplay.inputType)
		{
		case InputType.Keyboard:
		{
			this.SetKeyboardInput();
			return;
		}
		case InputType.PlayStation:
		{
			this.SetPlayStationInput();
			return;
		}
		case InputType.Switch:
		{
			this.SetSwitchInput();
			return;
		}
		case InputType.XBox:
		{
			this.SetXBoxInput();
			return;
		}
		default:
		{
			return;
		}
		}
	}

	/// <summary>
	/// Icons can depend on language through OverrideList, so a text reload also reselects them.
	/// </summary>
	public sealed override void ReloadText()
	{
		this.RefreshInput();
	}
}

public abstract class InputDisplay<T> : InputDisplay
{
	[SerializeField]
	private OverrideList<T> keyboardIcons;

	[SerializeField]
	private OverrideList<T> playStationIcons;

	[SerializeField]
	private OverrideList<T> switchIcons;

	[SerializeField]
	private OverrideList<T> xBoxIcons;

	protected abstract void SetIcon(T icon);

	protected sealed override void SetKeyboardInput()
	{
		this.SetIcon(this.keyboardIcons.GetOverride());
	}

	protected sealed override void SetPlayStationInput()
	{
		this.SetIcon(this.playStationIcons.GetOverride());
	}

	protected sealed override void SetSwitchInput()
	{
		this.SetIcon(this.switchIcons.GetOverride());
	}

	protected sealed override void SetXBoxInput()
	{
		this.SetIcon(this.xBoxIcons.GetOverride());
	}
}
