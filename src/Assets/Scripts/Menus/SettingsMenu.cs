/*
 * A scrollable settings list driven by directional and confirm input. The highlighted row index
 * pos is cast straight to the SettingField enum, so the order of slots must match the enum's
 * order. Left and Right step the highlighted setting, write it into the shared Settings.self,
 * apply side effects such as volume or language, save, and redraw. RecalculateImages rebuilds
 * every row's colors, texts and slider positions from Settings.self, and Update eases the list
 * container toward the offset that the redraw computes. Confirm handles the reset and exit rows,
 * and the exit path uses the action given through SetExitAction.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class SettingsMenu : AbstractMenu
{
	[SerializeField] private RectTransform entryContainer;
	[SerializeField] private List<SettingsField> slots;
	[Serializable] private struct Language
	{
		public string name;
		public SupportedLanguage code;
	}
	[SerializeField] private Language[] languages;
	[SerializeField] private string translationFile;
	[SerializeField] private string onKey;
	[SerializeField] private string offKey;
	[SerializeField] private string horizontalKey;
	[SerializeField] private string verticalKey;
	[SerializeField] private string cameraKey;
	[SerializeField] private bool pause;
	/// <summary>
	/// Rows are fixed by their position in slots. Indices 0 to 11 here must line up with the first
	/// twelve SettingField values, because Next and Confirm cast pos to that enum.
	/// </summary>
	private TextMeshProUGUI cameraInvertText => slots[0].status;
	private TextMeshProUGUI targetInvertText => slots[1].status;
	private SettingsField cameraDistanceSlot => slots[2];
	private SettingsField cameraFollowSlot => slots[3];
	private SettingsField cameraSensitivitySlot => slots[4];
	private SettingsField targetSensitivitySlot => slots[5];
	private SettingsField generalVolumeSlot => slots[6];
	private SettingsField musicVolumeSlot => slots[7];
	private SettingsField effectVolumeSlot => slots[8];
	private TextMeshProUGUI uiShortcutsText => slots[9].status;
	private TextMeshProUGUI uiCompassText => slots[10].status;
	private TextMeshProUGUI languageText => slots[11].status;
	/// <summary>
	/// The last two values have no setting of their own and are only handled by Confirm.
	/// </summary>
	private enum SettingField
	{
		CameraInvert,
		TargetInvert,
		CameraDistance,
		CameraFollow,
		CameraSensitivity,
		TargetSensitivity,
		GeneralVolume,
		MusicVolume,
		EffectVolume,
		ShowShortcuts,
		ShowCompass,
		Language,
		ResetToDefault,
		Exit
	}
	protected override sealed bool pauseGame => pause;

	private uint languageIndex;
	/// <summary>
	/// Index of the highlighted row in slots, kept between 0 and slots.Count - 1 by Up and Down.
	/// </summary>
	private int pos;

	private string onText;
	private string offText;
	private string horizontalText;
	private string verticalText;
	private string cameraText;

	private Vector2 goalOffset;
	
	private string CameraInvertText(CameraInvertType invertType)
	{
		switch (invertType)
		{
			case CameraInvertType.Default:
				return cameraText;
			case CameraInvertType.Off:
				return offText;
			case CameraInvertType.Horizontal:
				return horizontalText;
			case CameraInvertType.Vertical:
				return verticalText;
			case CameraInvertType.Both:
				return horizontalText + " & " + verticalText;
			default:
				return "???";
		}
	}

	private void RefreshText()
	{
		cameraInvertText.text = CameraInvertText(Settings.self.invertCamera);
		targetInvertText.text = CameraInvertText(Settings.self.invertTarget);
		uiShortcutsText.text = Settings.self.showShortcuts ? onText : offText;
		uiCompassText.text = Settings.self.showCompass ? onText : offText;
	}
	public override void ReloadText()
	{
		onText = Translation.Text("UI/" + translationFile, onKey, false);
		offText = Translation.Text("UI/" + translationFile, offKey, false);
		horizontalText = Translation.Text("UI/" + translationFile, horizontalKey, false);
		verticalText = Translation.Text("UI/" + translationFile, verticalKey, false);
		cameraText = Translation.Text("UI/" + translationFile, cameraKey, false);

		RefreshText();
	}
	private void Awake()
	{
		// A fresh Settings instance is built only to read its initial values, so each default
		// marker shows those values and not the player's current settings; Confirm's reset uses
		// the same kind of instance.
		Settings settings = new Settings();

		cameraDistanceSlot.Init(settings.cameraDistanceFactor);
		cameraFollowSlot.Init(settings.cameraFollowFactor);
		cameraSensitivitySlot.Init(settings.cameraSensitivityFactor);
		targetSensitivitySlot.Init(settings.targetSensitivityFactor);
		generalVolumeSlot.Init(settings.generalVolume);
		musicVolumeSlot.Init(settings.musicVolume);
		effectVolumeSlot.Init(settings.effectVolume);
	}

	public void RemoveLastSlot()
	{
		// Rows map to SettingField by position, so removing the last row only makes its enum value
		// unreachable. Up and Down then wrap over the shorter list.
		slots.RemoveAt(slots.Count - 1);
	}

	protected override sealed void RecalculateImages()
	{
		for (int i = 0; i < slots.Count; i++)
		{
			SettingsField slot = slots[i];
			slot.image.color = defaultColor;
			slot.parameter.color = defaultColor;
			slot.status.color = defaultColor;
			slot.SetSelected(false);
		}

		SettingsField slot1 = slots[pos];
		slot1.image.color = selectedColor;
		slot1.parameter.color = selectedColor;
		slot1.status.color = selectedColor;
		slot1.SetSelected(true);

		// The goal offset is the negated anchored position of the sibling just before the selected
		// row's parent. Update then scrolls the container until that sibling sits at the
		// container's origin.
		Transform containerRelative = slots[pos].image.rectTransform.parent;
		goalOffset = -containerRelative.parent.GetChild(containerRelative.GetSiblingIndex() - 1).GetComponent<RectTransform>().anchoredPosition;

		RefreshText();
		// The language row's index is recomputed from the saved language code on every redraw,
		// which keeps it correct after a reset.
		languageIndex = (uint)Array.FindIndex(languages, language => Settings.self.language == language.code);
		languageText.text = languages[languageIndex].name;

		cameraDistanceSlot.SetSlider(Settings.self.cameraDistanceFactor);
		cameraFollowSlot.SetSlider(Settings.self.cameraFollowFactor);
		cameraSensitivitySlot.SetSlider(Settings.self.cameraSensitivityFactor);
		targetSensitivitySlot.SetSlider(Settings.self.targetSensitivityFactor);
		generalVolumeSlot.SetSlider(Settings.self.generalVolume);
		musicVolumeSlot.SetSlider(Settings.self.musicVolume);
		effectVolumeSlot.SetSlider(Settings.self.effectVolume);
	}

	private bool Next(bool forward)
	{
		// Rows beyond the twelfth fall into the default case and report no change.
		switch ((SettingField)pos)
		{
			case SettingField.CameraInvert:

				if (forward)
				{
					// The camera value cycles through the values below Default. The increment
					// wraps to Off when it reaches Default, so Default is never chosen here.
					// Stepping back from 0 first jumps to Default, so the decrement lands on the
					// value just below it.
					if (++Settings.self.invertCamera == CameraInvertType.Default)
						Settings.self.invertCamera = CameraInvertType.Off;
				}
				else
				{
					if (Settings.self.invertCamera == 0)
						Settings.self.invertCamera = CameraInvertType.Default;
					--Settings.self.invertCamera;
				}

				break;

			case SettingField.TargetInvert:

				if (forward)
				{
					// Here the bound is Default + 1, so, unlike on the camera row, Default is part
					// of the target cycle and is the value reached when stepping back from 0.
					if (++Settings.self.invertTarget == CameraInvertType.Default + 1)
						Settings.self.invertTarget = CameraInvertType.Off;
				}
				else
				{
					if (Settings.self.invertTarget == 0)
						Settings.self.invertTarget = CameraInvertType.Default + 1;
					--Settings.self.invertTarget;
				}

				break;

			case SettingField.CameraDistance:

				if (!cameraDistanceSlot.Next(forward))
				{
					return false;
				}

				Settings.self.cameraDistanceFactor = cameraDistanceSlot.value;
				break;

			case SettingField.CameraFollow:

				if (!cameraFollowSlot.Next(forward))
				{
					return false;
				}

				Settings.self.cameraFollowFactor = cameraFollowSlot.value;
				break;

			case SettingField.CameraSensitivity:

				if (!cameraSensitivitySlot.Next(forward))
				{
					return false;
				}

				Settings.self.cameraSensitivityFactor = cameraSensitivitySlot.value;
				break;

			case SettingField.TargetSensitivity:

				if (!targetSensitivitySlot.Next(forward))
				{
					return false;
				}

				Settings.self.targetSensitivityFactor = targetSensitivitySlot.value;
				break;

			case SettingField.GeneralVolume:

				if (!generalVolumeSlot.Next(forward))
				{
					return false;
				}

				Settings.self.generalVolume = generalVolumeSlot.value;
				VolumeSetter.SetGeneralVolume(Settings.self.generalVolume);
				break;

			case SettingField.MusicVolume:

				if (!musicVolumeSlot.Next(forward))
				{
					return false;
				}

				Settings.self.musicVolume = musicVolumeSlot.value;
				VolumeSetter.SetMusicVolume(Settings.self.musicVolume);
				break;

			case SettingField.EffectVolume:

				if (!effectVolumeSlot.Next(forward))
				{
					return false;
				}

				Settings.self.effectVolume = effectVolumeSlot.value;
				VolumeSetter.SetEffectVolume(Settings.self.effectVolume);
				break;

			case SettingField.ShowShortcuts:
				Utilities.Toggle(ref Settings.self.showShortcuts);
				Inventory.RefreshShortcuts();
				break;

			case SettingField.ShowCompass:
				Utilities.Toggle(ref Settings.self.showCompass);
				Compass.RefreshHidden();
				break;

			case SettingField.Language:

				if (forward)
				{
					// languageIndex wraps both ways. With three languages, stepping forward from 2
					// gives 0, and stepping back from 0 goes to 3 and then down to 2.
					if (++languageIndex == languages.Length)
						languageIndex = 0;
					Translation.ChangeLanguage(languages[languageIndex].code);
				}
				else
				{
					if (languageIndex == 0)
						languageIndex = (uint)languages.Length;
					--languageIndex;
					Translation.ChangeLanguage(languages[languageIndex].code);
				}

				break;

			default:
				return false;
		}

		// Each handled change is saved at once; the cases that return false above skip both the
		// save and the redraw.
		Settings.Save();

		RecalculateImages();
		return true;
	}

	public override sealed bool Left()
	{
		return Next(false);
	}

	public override sealed bool Right()
	{
		return Next(true);
	}

	public override sealed bool Confirm()
	{
		switch ((SettingField)pos)
		{
			case SettingField.ResetToDefault:
				// A fresh Settings instance replaces the current one, the language is refreshed,
				// and Apply runs on the new settings before they are saved and redrawn.
				Settings.self = new Settings();
				Translation.RefreshLanguage();
				Settings.self.Apply();
				break;

			case SettingField.Exit:

				// The exit work runs in the fade callback. It sets timeScale back to 1 and
				// unpauses audio before loading a scene or quitting. For the default scene, the
				// savegame location is first overwritten with the serialized defaultLocation.
				PlayerInfo.Fade(new Utilities.Call(delegate ()
				{
					Time.timeScale = 1;
					AudioListener.pause = false;
					PlayerInfo.FinishPixelmode();

					switch(exitAction)
					{
						case ExitAction.MainMenu:
							SceneManager.LoadScene(1);
							break;

						case ExitAction.DefaultScene:
							Savegame.self.location = defaultLocation;
							SceneManager.LoadScene(2);
							break;

						case ExitAction.QuitGame:
							Application.Quit();
							break;
					}
				}));
				// Returns at once, so the save and redraw below are skipped for Exit.
				return true;
			default:
				return false;
		}

		Settings.Save();
		RecalculateImages();
		return true;
	}

	public enum ExitAction
	{
		MainMenu,
		DefaultScene,
		QuitGame
	}

	private ExitAction exitAction;

	public void SetExitAction(ExitAction exitAction)
	{
		this.exitAction = exitAction;
	}

	[SerializeField] private SaveLocation defaultLocation;

	public override sealed bool Down()
	{
		// Down and Up wrap around the list and always report a change.
		if (++pos == slots.Count)
			pos = 0;

		RecalculateImages();
		return true;
	}

	public override sealed bool Up()
	{
		if (pos == 0)
			pos = slots.Count;
		--pos;

		RecalculateImages();
		return true;
	}

	private void Update()
	{
		// Uses unscaled delta time, so the list keeps scrolling even while timeScale is 0.
		entryContainer.anchoredPosition = Vector2.Lerp(entryContainer.anchoredPosition, goalOffset, Utilities.HalfTimeFactor(4, Time.unscaledDeltaTime));
	}
}
