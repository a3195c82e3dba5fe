// Stands in for Unity's UnityEngine.PlayerPrefs: keys kept in memory and written to a small JSON file (playerprefs.json) under the stand-in's data folder on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		private sealed class Entry
		{
			public string t { get; set; }
			public string v { get; set; }
		}

		private static Dictionary<string, Entry> _values;
		private static readonly object _lock = new object();

		private static string FilePath { get { return Path.Combine(EngineHost.DataPath, "playerprefs.json"); } }

		private static Dictionary<string, Entry> Values
		{
			get
			{
				if (_values == null)
				{
					Load();
				}
				return _values;
			}
		}

		internal static void Load()
		{
			lock (_lock)
			{
				_values = new Dictionary<string, Entry>();
				try
				{
					if (File.Exists(FilePath))
					{
						_values = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, Entry>();
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message);
				}
			}
		}

		public static void Save()
		{
			lock (_lock)
			{
				Directory.CreateDirectory(EngineHost.DataPath);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
			}
		}

		private static void Set(string key, string inType, string inValue)
		{
			Values[key] = new Entry { t = inType, v = inValue };
			// Writes the file on every set, unlike Unity, which writes on Save or quit.
			Save();
		}

		private static string Get(string key, string inType)
		{
			Entry e;
			return Values.TryGetValue(key, out e) && e.t == inType ? e.v : null;
		}

		public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "i");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Get(key, "s") ?? defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}
	}
}
