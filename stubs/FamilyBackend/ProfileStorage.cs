// Stand-in for the family back end's profile storage (a server, not here): it keeps each profile's copy, its data and
// its metadata, as two files in a folder, "<profile id>.data" and "<profile id>.metadata.json". The host sets the
// folder (the start's --backend option, by default DIR/backend), so two data folders sharing one backend folder act as
// two devices of one family account.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace FamilyBackend
{
	public static class ProfileStorage
	{
		public static string Folder { get; set; }

		/// <summary>The stored copy of a profile; false when the back end holds none.</summary>
		public static bool TryGet(string profileId, out byte[] data, out IDictionary<string, string> metadata)
		{
			data = null;
			metadata = null;
			if (!File.Exists(DataPath(profileId)))
				return false;
			data = File.ReadAllBytes(DataPath(profileId));
			metadata = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(MetadataPath(profileId)));
			return true;
		}

		/// <summary>Replaces the stored copy of a profile.</summary>
		public static void Put(string profileId, byte[] data, IDictionary<string, string> metadata)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(MetadataPath(profileId), JsonConvert.SerializeObject(metadata, Formatting.Indented));
			File.WriteAllBytes(DataPath(profileId), data);
		}

		static string DataPath(string profileId) => Path.Combine(Folder, profileId + ".data");

		static string MetadataPath(string profileId) => Path.Combine(Folder, profileId + ".metadata.json");
	}
}
