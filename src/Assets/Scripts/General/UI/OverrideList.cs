/*
 * Picks a value by the current language: the first override whose language matches wins, otherwise
 * the default. Settings.self is read on every call, so the result follows language changes.
 */
using System;
using UnityEngine;

[Serializable]
public struct OverrideList<T>
{
	public T GetOverride()
	{
		foreach (OverrideList<T>.LanguageOverride languageOverride in this.languageOverrides)
		{
			if (languageOverride.language == Settings.self.language)
			{
				return languageOverride.icon;
			}
		}
		return this.defaultIcon;
	}

	[SerializeField]
	private T defaultIcon;

	[SerializeField]
	private OverrideList<T>.LanguageOverride[] languageOverrides;

	[Serializable]
	private struct LanguageOverride
	{
		public SupportedLanguage language;

		public T icon;
	}
}
