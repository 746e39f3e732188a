using System.Linq;
using TalreLin.Algebra.App.Storage;
using TalreLin.Algebra.Core.Progression;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.Algebra.Storage
{
	/// <summary>
	/// Older versions kept the progression in PlayerPrefs, one JSON key per level bundle (the fields
	/// of PlayerprefProfileProgression). This moves it into the save file of the default profile
	/// ("auto"), unless that file already holds a progression, and then deletes the keys.
	/// </summary>
	public class PlayerPrefToFileMigrator
	{
		private const string UnlockedPracticeKey = "UnlockedPractice";
		private const string ProfileId = "auto";
		private static readonly string[] BundleKeys = { "Chapters_AppStore", "Chapters_Practice", "Chapters_AppDB2" };

		public void TryMigrate()
		{
			if (!BundleKeys.Any(PlayerPrefs.HasKey))
				return;

			var legacy = new PlayerprefProfileProgression
			{
				Chapters_AppStore = Read(BundleKeys[0]),
				Chapters_Practice = Read(BundleKeys[1]),
				Chapters_AppDB2 = Read(BundleKeys[2]),
				UnlockedPractice = PlayerPrefs.GetInt(UnlockedPracticeKey, 0) != 0
			};
			var storer = new ObjectFileStorer(new JsonUtilitySerializor(), StorageUtility.GetProfileSavePath(ProfileId), false);
			var storage = new FileBaseStorageWithId(storer, ProfileId);
			if (!storage.HasKey(ProgressionManager.StorageKey))
			{
				storage.Set(ProgressionManager.StorageKey, legacy.Export());
				storage.Persist();
			}

			foreach (var key in BundleKeys.Append(UnlockedPracticeKey))
				PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}

		private static PlayerprefProfileProgression.ChaptersProgress Read(string key)
		{
			return JsonUtility.FromJson<PlayerprefProfileProgression.ChaptersProgress>(PlayerPrefs.GetString(key, "{\"Chapters\":[]}"));
		}
	}
}
