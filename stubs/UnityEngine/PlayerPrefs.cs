// Stand-in for UnityEngine.PlayerPrefs and PreviewLabs.PlayerPrefs (Unity engine / PreviewLabs plug-in, not served
// here): one key-value store kept in <persistentDataPath>/PlayerPrefs.json, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
						s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
				return s_Values;
			}
		}

		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		/// <summary>
		/// Writes the whole store to the JSON file, and Set, DeleteKey and DeleteAll call it at
		/// once, where Unity writes its preferences to disk on quit or an explicit Save.
		/// </summary>
		public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		internal static void Reset() => s_Values = null;
	}
}

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		public static void DeleteAll() => UnityEngine.PlayerPrefs.DeleteAll();
		public static void Save() => UnityEngine.PlayerPrefs.Save();
	}
}
