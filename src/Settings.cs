/*
 * Holds player options, picks a starting language from the operating system, and reads and writes
 * the options as a tagged byte stream. Serialize writes a leading byte, then each option as a tag
 * byte from the Setting enum followed by its value. Deserialize reads tags until the end of the
 * stream or an unknown tag, so any option it never meets keeps its default. Load reads the file
 * only outside the demo, then Apply pushes every option to the cameras, audio, shortcuts, compass
 * and translations.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
#nullable disable
public sealed class Settings : SaveLoad
{
  /// <summary>
  /// Created during type initialization, so the constructor's language detection has run before
  /// Load reads any file into this instance.
  /// </summary>
  public static Settings self = new Settings();
  public static GameType gameType = GameType.Demo;
  public SupportedLanguage language;
  public CameraInvertType invertCamera;
  public CameraInvertType invertTarget = CameraInvertType.Default;
  public float cameraSensitivityFactor = 1f;
  public float cameraDistanceFactor = 1f;
  public float cameraFollowFactor = 1f;
  public float targetSensitivityFactor = 1f;
  public float generalVolume = -5f;
  public float musicVolume;
  public float effectVolume = -2f;
  public bool showShortcuts = true;
  public bool showCompass = true;

  /// <summary>
  /// A system language with no case here leaves language at its field default.
  /// </summary>
  public Settings()
  {
    switch (Application.systemLanguage)
    {
      case SystemLanguage.German:
        this.language = SupportedLanguage.German;
        break;
      case SystemLanguage.Spanish:
        this.language = SupportedLanguage.Spanish;
        break;
      case SystemLanguage.Portuguese:
        this.language = SupportedLanguage.Portuguese;
        break;
      case SystemLanguage.Japanese:
        this.language = SupportedLanguage.Japanese;
        break;
      case SystemLanguage.French:
        this.language = SupportedLanguage.French;
        break;
      case SystemLanguage.Korean:
        this.language = SupportedLanguage.Korean;
        break;
      case SystemLanguage.ChineseSimplified:
        this.language = SupportedLanguage.SimplifiedChinese;
        break;
      case SystemLanguage.ChineseTraditional:
        this.language = SupportedLanguage.TraditionalChinese;
        break;
    }
  }

  /// <summary>
  /// Gives the short code for the selected language; any value without a case gives en.
  /// </summary>
  public static string LanguagePath()
  {
    switch (Settings.self.language)
    {
      case SupportedLanguage.German:
        return "de";
      case SupportedLanguage.Spanish:
        return "es";
      case SupportedLanguage.Portuguese:
        return "pt";
      case SupportedLanguage.Japanese:
        return "jp";
      case SupportedLanguage.French:
        return "fr";
      case SupportedLanguage.Korean:
        return "ko";
      case SupportedLanguage.SimplifiedChinese:
        return "zhs";
      case SupportedLanguage.TraditionalChinese:
        return "zht";
      default:
        return "en";
    }
  }

  /// <summary>
  /// Reads from Settings.self rather than this, so it applies the live options whichever instance
  /// calls it; cameras refresh only when a main player exists.
  /// </summary>
  public void Apply()
  {
    Player mainPlayer = PlayerInfo.GetMainPlayer();
    if ((bool) (UnityEngine.Object) mainPlayer)
      mainPlayer.RefreshCameras();
    VolumeSetter.SetGeneralVolume(Settings.self.generalVolume);
    VolumeSetter.SetMusicVolume(Settings.self.musicVolume);
    VolumeSetter.SetEffectVolume(Settings.self.effectVolume);
    Inventory.RefreshShortcuts();
    Compass.RefreshHidden();
    Translation.RefreshLanguage();
  }

  protected sealed override void Serialize(Stream stream)
  {
    stream.WriteByte((byte) 1);
    stream.WriteByte((byte) 14);
    stream.WriteByte((byte) this.language);
    stream.WriteByte((byte) 2);
    stream.WriteByte((byte) this.invertCamera);
    stream.WriteByte((byte) 17);
    stream.WriteByte((byte) this.invertTarget);
    stream.WriteByte((byte) 4);
    // Floats are written as four bytes and read back with ReadAll(4) and BytesToFloat.
    stream.WriteAll(ByteConverter.ToBytes(this.cameraDistanceFactor));
    stream.WriteByte((byte) 5);
    stream.WriteAll(ByteConverter.ToBytes(this.cameraFollowFactor));
    stream.WriteByte((byte) 3);
    stream.WriteAll(ByteConverter.ToBytes(this.cameraSensitivityFactor));
    stream.WriteByte((byte) 7);
    stream.WriteAll(ByteConverter.ToBytes(this.targetSensitivityFactor));
    stream.WriteByte((byte) 8);
    stream.WriteAll(ByteConverter.ToBytes(this.generalVolume));
    stream.WriteByte((byte) 9);
    stream.WriteAll(ByteConverter.ToBytes(this.musicVolume));
    stream.WriteByte((byte) 10);
    stream.WriteAll(ByteConverter.ToBytes(this.effectVolume));
    stream.WriteByte((byte) 12);
    stream.WriteByte(this.showShortcuts ? (byte) 1 : (byte) 0);
    stream.WriteByte((byte) 13);
    stream.WriteByte(this.showCompass ? (byte) 1 : (byte) 0);
  }

  protected sealed override void Deserialize(Stream stream)
  {
    // Discards the leading byte written by Serialize.
    stream.ReadByte();
    bool reading = true;
    while (reading)
    {
      int setting = stream.ReadByte();
      // Tag 6 has no field; its one value byte is read and dropped so that the next tag lines up.
      if (setting == 6)
      {
        stream.ReadSingleByte();
        continue;
      }
      switch ((Settings.Setting) setting)
      {
        case Settings.Setting.Language:
          this.language = (SupportedLanguage) stream.ReadSingleByte();
          continue;
        case Settings.Setting.CameraInvert:
          this.invertCamera = (CameraInvertType) stream.ReadSingleByte();
          continue;
        case Settings.Setting.CameraSensitivity:
          this.cameraSensitivityFactor = ByteConverter.BytesToFloat(stream.ReadAll(4));
          continue;
        case Settings.Setting.TargetInvert:
          this.invertTarget = (CameraInvertType) stream.ReadSingleByte();
          continue;
        case Settings.Setting.TargetSensitivity:
          this.targetSensitivityFactor = ByteConverter.BytesToFloat(stream.ReadAll(4));
          continue;
        case Settings.Setting.CameraDistance:
          this.cameraDistanceFactor = ByteConverter.BytesToFloat(stream.ReadAll(4));
          continue;
        case Settings.Setting.CameraFollow:
          this.cameraFollowFactor = ByteConverter.BytesToFloat(stream.ReadAll(4));
          continue;
        case Settings.Setting.GeneralVolume:
          this.generalVolume = ByteConverter.BytesToFloat(stream.ReadAll(4));
          continue;
        case Settings.Setting.MusicVolume:
          this.musicVolume = ByteConverter.BytesToFloat(stream.ReadAll(4));
          continue;
        case Settings.Setting.EffectVolume:
          this.effectVolume = ByteConverter.BytesToFloat(stream.ReadAll(4));
          continue;
        case Settings.Setting.ShowShortcuts:
          this.showShortcuts = (int) stream.ReadSingleByte() > 0;
          continue;
        case Settings.Setting.ShowCompass:
          this.showCompass = (int) stream.ReadSingleByte() > 0;
          continue;
        // Any tag not in Setting, and -1 at the end of the stream, stops reading.
        default:
          reading = false;
          break;
      }
    }
  }

  public static void Save() => Settings.self.SaveToFile("settings.dat");

  /// <summary>
  /// In the demo the file is skipped, and the defaults from the constructor and field initializers
  /// are applied.
  /// </summary>
  public static void Load()
  {
    if (Settings.gameType != GameType.Demo)
      Settings.self.FromFile("settings.dat");
    Settings.self.Apply();
  }

  /// <summary>
  /// These values are the tag bytes in the file; changing one makes existing files load into the
  /// wrong option or stop reading early.
  /// </summary>
  private enum Setting : int
  {
    Language = 14,
    CameraInvert = 2,
    TargetInvert = 17,
    CameraDistance = 4,
    CameraFollow = 5,
    CameraSensitivity = 3,
    TargetSensitivity = 7,
    GeneralVolume = 8,
    MusicVolume = 9,
    EffectVolume = 10,
    ShowShortcuts = 12,
    ShowCompass = 13,
  }
}
