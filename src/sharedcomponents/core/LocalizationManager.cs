using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Localized strings by key, loaded from CSV text: one "key,text" row per string, fields
	/// separated by commas, a field in double quotes may hold commas, line breaks and "" for a
	/// quote. Texts take parameters as {0}, {1}, ... A key with no text comes back as the key.
	/// </summary>
	public class LocalizationManager
	{
		/// <summary>
		/// Language code that loads no strings, so every text shows its key (debug only).
		/// </summary>
		private const string NO_LANGUAGE_CODE = "none";

		private static LocalizationManager instance;

		private Dictionary<string, string> strings = new Dictionary<string, string>();

		/// <summary>
		/// True once strings have been loaded.
		/// </summary>
		public bool Initialized { get; private set; }

		public static LocalizationManager GetInstance()
		{
			if (instance == null)
			{
				instance = new LocalizationManager();
			}
			return instance;
		}

		/// <summary>
		/// Drops the instance and its strings; the next GetInstance starts empty.
		/// </summary>
		public static void Destroy()
		{
			instance = null;
		}

		/// <summary>
		/// Keeps only characters that can be displayed: control characters and characters outside
		/// the basic multilingual plane (emoji) are removed.
		/// </summary>
		public static string GetDisplayableCharactersString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (!char.IsControl(c) && !char.IsSurrogate(c))
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Cleans a name received from the server: undisplayable characters removed, surrounding
		/// white space trimmed. Null stays null.
		/// </summary>
		public static string Clean(string text)
		{
			if (text == null)
			{
				return null;
			}
			return GetDisplayableCharactersString(text).Trim();
		}

		public string GetString(string key)
		{
			string text;
			if (key != null && strings.TryGetValue(key, out text))
			{
				return text;
			}
			return key;
		}

		/// <summary>
		/// The text with {0} replaced by param.
		/// </summary>
		public string GetString(string key, string param)
		{
			return GetString(key, new List<string> { param });
		}

		/// <summary>
		/// The text with {i} replaced by parameters[i], in one pass, so a parameter's own braces stay.
		/// </summary>
		public string GetString(string key, List<string> parameters)
		{
			string text = GetString(key);
			if (text == null || parameters == null)
			{
				return text;
			}

			return Regex.Replace(text, @"\{(\d+)\}", m =>
			{
				int i = int.Parse(m.Groups[1].Value);
				return i < parameters.Count ? parameters[i] : m.Value;
			});
		}

		/// <summary>
		/// The player's chosen language, else English.
		/// </summary>
		public string GetDesiredLanguageCode()
		{
			string code = PlayerPrefs.GetString(GameConstants.LOCALIZATION_LANG_CODE_KEY);
			if (string.IsNullOrEmpty(code))
			{
				code = GameConstants.SYSTEM_LANGUAGE_CODES[(int)SystemLanguage.English];
			}
			return code;
		}

		/// <summary>
		/// Stores the chosen language; true when it is supported and differs from the current
		/// one (the strings of the new language load on the next start).
		/// </summary>
		public bool SetDesiredLanguageCode(string code)
		{
			if (!GetSupportedLanguages().Contains(code) || code == GetDesiredLanguageCode())
			{
				return false;
			}
			PlayerPrefs.SetString(GameConstants.LOCALIZATION_LANG_CODE_KEY, code);
			return true;
		}

		public string GetFilenameForDesiredLanguage()
		{
			return "strings_" + GetDesiredLanguageCode() + ".csv";
		}

		/// <summary>
		/// A new list of the language codes, "none" last.
		/// </summary>
		public List<string> GetSupportedLanguages()
		{
			List<string> languages = GameConstants.SYSTEM_LANGUAGE_CODES.Values.Distinct().ToList();
			languages.Add(NO_LANGUAGE_CODE);
			return languages;
		}

		/// <summary>
		/// Loads the strings of a CSV file's text.
		/// </summary>
		public void LoadStringsFromCsvFile(string csvFileText, bool hasHeaderRow, bool overwrite)
		{
			LoadStringsFromCsvText(csvFileText, hasHeaderRow, overwrite);
		}

		/// <summary>
		/// Reads "key,text" rows; a header row is skipped when hasHeaderRow, and a key already
		/// loaded takes the new text only when overwrite. Rows without a key are skipped.
		/// </summary>
		public void LoadStringsFromCsvText(string csvText, bool hasHeaderRow, bool overwrite)
		{
			List<List<string>> rows = ParseCsv(csvText ?? string.Empty);
			for (int r = hasHeaderRow ? 1 : 0; r < rows.Count; r++)
			{
				List<string> row = rows[r];
				if (row.Count < 2 || string.IsNullOrEmpty(row[0]))
				{
					continue;
				}
				if (overwrite || !strings.ContainsKey(row[0]))
				{
					strings[row[0]] = row[1];
				}
			}

			Initialized = true;
			Debug.LogFormat("[LocalizationManager] {0} strings loaded", strings.Count);
		}

		private static List<List<string>> ParseCsv(string text)
		{
			List<List<string>> rows = new List<List<string>>();
			List<string> row = new List<string>();
			StringBuilder field = new StringBuilder();
			bool inQuotes = false;

			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (inQuotes)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else if (c == '"')
					{
						inQuotes = false;
					}
					else
					{
						field.Append(c);
					}
				}
				else if (c == '"')
				{
					inQuotes = true;
				}
				else if (c == ',')
				{
					row.Add(field.ToString());
					field.Length = 0;
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					row.Add(field.ToString());
					field.Length = 0;
					rows.Add(row);
					row = new List<string>();
				}
				else
				{
					field.Append(c);
				}
			}

			if (field.Length > 0 || row.Count > 0)
			{
				row.Add(field.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
