// Stand-in for Unity Localization's LocalizationSettings.StringDatabase (Unity package, not served here): string table
// <name> is the JSON object {"key": "text"} in the TextAsset Resources "Localization/<name>" if it exists; an
// unknown key comes back as itself from GetLocalizedString and as a null entry from GetEntry.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Localization.Settings
{
	public static class LocalizationSettings
	{
		public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
	}

	public class LocalizedStringDatabase
	{
		public StringTable GetTable(string tableReference)
		{
			var asset = Resources.Load<TextAsset>("Localization/" + tableReference);
			return new StringTable(asset == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text));
		}

		public string GetLocalizedString(string tableReference, string key) => GetTable(tableReference).GetEntry(key)?.GetLocalizedString() ?? key;
	}

	public class StringTable
	{
		readonly Dictionary<string, string> m_Entries;
		internal StringTable(Dictionary<string, string> entries) { m_Entries = entries; }
		public StringTableEntry GetEntry(string key) => m_Entries.TryGetValue(key, out var v) ? new StringTableEntry(v) : null;
	}

	public class StringTableEntry
	{
		readonly string m_Value;
		internal StringTableEntry(string value) { m_Value = value; }
		public string GetLocalizedString(params object[] args) => args == null || args.Length == 0 ? m_Value : string.Format(m_Value, args);
	}
}
