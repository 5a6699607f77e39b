// Stand-in for the Unity engine: saved preferences. They are kept in a text file (one "type<TAB>key<TAB>value" line each), written at every change.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Ints, floats and strings by key, saved between runs in the file at <see cref="Path"/>.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		static string loadedFrom;

		/// <summary>
		/// The file: the environment variable PLAYERPREFS_FILE, else PlayerPrefs.txt in the current directory. When
		/// it is changed, the values are read again from the new file.
		/// </summary>
		public static string Path { get; set; } = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static void DeleteKey(string key)
		{
			Load();
			values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Load();
			values.Clear();
			Save();
		}

		public static void Save()
		{
			Load();
			File.WriteAllLines(Path, values.Select(pair => (pair.Value is int ? "i" : pair.Value is float ? "f" : "s") + "\t" + Escape(pair.Key) + "\t" + Escape(pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture))));
		}

		/// <summary>
		/// Makes the next access read the file again.
		/// </summary>
		internal static void Reload()
		{
			loadedFrom = null;
		}

		static T Get<T>(string key, T defaultValue)
		{
			Load();
			object value;
			return values.TryGetValue(key, out value) && value is T found ? found : defaultValue;
		}

		static void Set(string key, object value)
		{
			Load();
			values[key] = value;
			Save();
		}

		static void Load()
		{
			if (loadedFrom == Path)
			{
				return;
			}
			loadedFrom = Path;
			values.Clear();
			if (!File.Exists(Path))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(Path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3)
				{
					string text = Unescape(parts[2]);
					values[Unescape(parts[1])] = parts[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture) : parts[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
				}
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}
	}
}
