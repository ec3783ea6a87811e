// Stand-in for UnityEngine.Application (data path, version and language from settings, Quit ends the host's run): written from the callers in src/.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        private static string productName => Environment.GetEnvironmentVariable("UNITY_PRODUCT_NAME") ?? "Game";

        public static string version
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("UNITY_APPLICATION_VERSION");
                if (!string.IsNullOrEmpty(configured))
                {
                    return configured;
                }
                Version v = (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Version ?? new Version(1, 0);
                return v.Major + "." + v.Minor + "." + Math.Max(v.Build, 0);
            }
        }

        /// <summary>
        /// Taken from an environment variable or a folder under the home directory, unlike Unity,
        /// which derives it per platform from Player Settings.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".local", "share", productName);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Cultures other than the few mapped in FromCulture give Unknown, where Unity names many
        /// more languages.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
                if (!string.IsNullOrEmpty(configured) && Enum.TryParse(configured, true, out SystemLanguage parsed))
                {
                    return parsed;
                }
                return FromCulture(CultureInfo.CurrentUICulture);
            }
        }

        private static SystemLanguage FromCulture(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "en":
                    return SystemLanguage.English;
                case "de":
                    return SystemLanguage.German;
                case "fr":
                    return SystemLanguage.French;
                case "es":
                    return SystemLanguage.Spanish;
                case "pt":
                    return SystemLanguage.Portuguese;
                case "ja":
                    return SystemLanguage.Japanese;
                case "ko":
                    return SystemLanguage.Korean;
                case "zh":
                    string n = culture.Name;
                    bool traditional = n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO");
                    return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                default:
                    return SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Always true in this stub, while Unity reports whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;

        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }
}
