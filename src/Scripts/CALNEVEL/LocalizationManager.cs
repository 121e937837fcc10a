using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The game's texts by token, for the current language. Each language is a text file in Resources/Localization/
	// (e.g. Localization/English.txt): one text per line, "token<TAB>text", with "\n" in the text for a line break.
	public static class LocalizationManager
	{
		const string LOCALIZATION_FOLDER = "Localization/";

		static LocalizedLanguage _currentLanguage;
		static Dictionary<string, string> _texts;
		static List<string> _tokens;

		public static LocalizedLanguage currentLanguage
		{
			get { return _currentLanguage; }
			set
			{
				if (_texts == null || value != _currentLanguage)
				{
					_currentLanguage = value;
					LoadTexts();
				}
			}
		}

		public static string GetText(string token)
		{
			if (_texts == null)
			{
				LoadTexts();
			}

			string text;
			if (token != null && _texts.TryGetValue(token, out text))
			{
				return text;
			}
			return token;
		}

		public static List<string> GetTokensBeginningWith(string prefix)
		{
			if (_texts == null)
			{
				LoadTexts();
			}

			List<string> tokens = new List<string>();
			for (int i = 0; i < _tokens.Count; i++)
			{
				if (_tokens[i].StartsWith(prefix, StringComparison.Ordinal))
				{
					tokens.Add(_tokens[i]);
				}
			}
			return tokens;
		}

		public static string GetLevelAndClassString(int level, int classDefId)
		{
			return GetText("ui_common_level").Replace("{LEVEL}", level.ToString()) + " " + ((CharacterClass)classDefId).LocalizedName();
		}

		static void LoadTexts()
		{
			_texts = new Dictionary<string, string>();
			_tokens = new List<string>();

			TextAsset file = Game.LoadRes<TextAsset>(LOCALIZATION_FOLDER + _currentLanguage.ToString());
			if (file == null)
			{
				return;
			}

			string[] lines = file.text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				int tab = line.IndexOf('\t');
				if (tab <= 0)
				{
					continue;
				}

				string token = line.Substring(0, tab);
				if (!_texts.ContainsKey(token))
				{
					_texts.Add(token, line.Substring(tab + 1).Replace("\\n", "\n"));
					_tokens.Add(token);
				}
			}
		}
	}
}
