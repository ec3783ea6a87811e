// Stored as a byte in the settings file: keep the order.
public enum SupportedLanguage : byte
{
  /// <summary>
  /// English is 0, so a setting that was never stored reads as English.
  /// </summary>
  English,
  German,
  Spanish,
  Portuguese,
  Japanese,
  French,
  Korean,
  SimplifiedChinese,
  TraditionalChinese,
}
