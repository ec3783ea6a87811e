using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in the chosen language, read from the text files under Resources/&lt;language&gt;/ (see Settings.LanguagePath).
/// A file holds one text a line, as "key=text"; a numbered file (quest logs) holds the text of key n on its line n, counting from 0.
/// Texts missing in a language are taken from English; "\n" in a text is a line break.
/// </summary>
public static class Translation
{
    private static readonly Dictionary<string, string[]> files = new Dictionary<string, string[]>();

    public static string Text(string file, string key, bool numbered)
    {
        return Text(Settings.LanguagePath(), file, key, numbered) ?? Text("en", file, key, numbered) ?? key;
    }

    private static string Text(string language, string file, string key, bool numbered)
    {
        var path = language + "/" + file;
        if (!files.TryGetValue(path, out var lines))
        {
            var asset = Resources.Load<TextAsset>(path);
            lines = asset ? asset.text.Replace("\r", "").Split('\n') : new string[0];
            files[path] = lines;
        }
        if (numbered)
            return int.TryParse(key, out var index) && index >= 0 && index < lines.Length ? Unescape(lines[index]) : null;
        foreach (var line in lines)
        {
            var split = line.IndexOf('=');
            if (split >= 0 && line.Substring(0, split) == key)
                return Unescape(line.Substring(split + 1));
        }
        return null;
    }

    private static string Unescape(string text) => text.Replace("\\n", "\n");

    public static void ChangeLanguage(SupportedLanguage language)
    {
        Settings.self.language = language;
        RefreshLanguage();
    }

    /// <summary>
    /// Reads the texts again and shows them in every translatable object, after the language changed.
    /// </summary>
    public static void RefreshLanguage()
    {
        files.Clear();
        foreach (var translatable in Object.FindObjectsOfType<Translatable>(true))
            translatable.ReloadText();
    }
}
