// Stand-in for UnityEngine's PlayerPrefs (Unity engine): typed keys kept in memory and in the file PlayerPrefs.json
// under Application.persistentDataPath, one JSON object: a string value is a JSON string, an int a whole number,
// a float a number with a point (1.0). The file is written on each change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static Dictionary<string, object> s_values;
		static string s_path;

		// The store follows Application.persistentDataPath: when the folder changes, it is read again.
		static Dictionary<string, object> Store()
		{
			string dir = Application.persistentDataPath;
			string path = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, FileName);
			if (s_values == null || path != s_path)
			{
				s_path = path;
				s_values = new Dictionary<string, object>();
				if (path != null && File.Exists(path))
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
						foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						{
							JsonElement v = p.Value;
							string raw = v.GetRawText();
							if (v.ValueKind == JsonValueKind.String) s_values[p.Name] = v.GetString();
							else if (raw.IndexOf('.') < 0 && raw.IndexOfAny(new[] { 'e', 'E' }) < 0) s_values[p.Name] = v.GetInt32();
							else s_values[p.Name] = v.GetSingle();
						}
			}
			return s_values;
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Store().TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		/// <summary>
		/// Unity keeps changes in memory until Save is called or the application quits, while this
		/// stub writes the whole file again on every Set.
		/// </summary>
		static void Set(string key, object value)
		{
			Store()[key] = value;
			Save();
		}

		public static bool HasKey(string key) { return Store().ContainsKey(key); }
		public static void DeleteKey(string key) { if (Store().Remove(key)) Save(); }

		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		/// <summary>
		/// Unity also has GetInt and GetFloat overloads that take a default value; this stub has
		/// only these two, which fall back to 0.
		/// </summary>
		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key) { return Get(key, 0f); }

		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static void Save()
		{
			Store();
			if (s_path == null) return;
			var sb = new StringBuilder("{\n");
			foreach (KeyValuePair<string, object> kv in s_values)
			{
				sb.Append(sb.Length > 2 ? ",\n  " : "  ").Append(Quote(kv.Key)).Append(": ");
				if (kv.Value is string) sb.Append(Quote((string)kv.Value));
				else if (kv.Value is int) sb.Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture));
				else
				{
					string f = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
					sb.Append(f).Append(f.IndexOf('.') < 0 && f.IndexOf('E') < 0 ? ".0" : "");
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(s_path));
			File.WriteAllText(s_path, sb.Append("\n}\n").ToString());
		}

		static string Quote(string s) { return "\"" + JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value + "\""; }
	}
}
