/*
 * Decides which source level files are read from, based on a current bundle key. Every read builds
 * a fresh key-to-loader map containing AppStore and Practice resource loaders. It adds a Data
 * loader when AppStatusManager allows the external data folder, then reads through the loader for
 * the current key. Changing the key fires OnLevelBundleChange. Until a key is set, the current key
 * falls back to Data or AppStore.
 */
using System;
using TalreLin.Algebra.App;
using TalreLin.Algebra.FileLoader;
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Levels
{
	public class LevelBundleManager : ILevelBundleManager
	{
		public event Action<string> OnLevelBundleChange;
        private string currentLevelBundle;

		public LevelBundleManager ()
		{
        }

        public string LoadChapterBankData()
        {
            return ReadFileText("ChapterBk");
        }

        public string ReadChapterText(string _Filename)
        {
            return ReadFileText(_Filename);
        }

        public void SetLevelBundleOrDefault(string current) {
			List<string> levelBundleKeys = GetLevelBundleKeys ();

			// An unknown or null key falls back to the first key the map enumerates.
			int idx = FindIndex (levelBundleKeys, current);
			if (idx == -1) {
				idx = 0;
			}
			string levelBundleKey = levelBundleKeys [idx];

			SetLevelBundle (levelBundleKey);
		}

		public List<string> GetLevelBundleKeys() {
			return new List<string> (GetLevelBundleLoaderMap().Keys);
		}

		public string NextLevelBundle() {
			string current = GetCurrentLevelBundleKey ();
			List<string> list = GetLevelBundleKeys ();
			// An unknown current key gives -1 + 1 = 0, and the last key wraps around to index 0.
			int idx = FindIndex (list, current) + 1;
			if (idx >= list.Count) {
				idx = 0;
			}
			string next = list [idx];
			SetLevelBundle (next);
			return next;
		}

		public void SwitchToPractice()
		{
			SetLevelBundle("Practice");
		}

		public void SwitchToDefault()
		{
			SetLevelBundle(GetDefaultBundleKey());
		}

		/// <summary>
		/// Keeps the last match, which is the only one because the keys come from a dictionary.
		/// </summary>
		private int FindIndex(IReadOnlyList<string> keys, string current) {
			int result = -1;
			for(int i = 0; i < keys.Count; i++) {
				if (keys [i] == current) {
					result = i;
				}
			}
			return result;
		}

		private void SetLevelBundle(string levelBundle) {
			currentLevelBundle = levelBundle;
			if (OnLevelBundleChange != null)
			{
				OnLevelBundleChange(levelBundle);
			}
		}

		/// <summary>
		/// Builds a new map and new loaders on every call, so a change in external-folder
		/// permission is picked up on the next read.
		/// </summary>
		private IDictionary<string, IFileLoader> GetLevelBundleLoaderMap() {
			Dictionary<string, IFileLoader> levelBundleLoaderMap = new Dictionary<string, IFileLoader>
			{
				{"AppStore", new ResourceFileLoader("LevelAppStore")},
				{"Practice", new ResourceFileLoader("LevelPractice")}
			};

			if(AppStatusManager.CanLoadFromExternDataFolder()) {
				levelBundleLoaderMap.Add ("Data", new ExternalDataFileLoader ());
			}

			return levelBundleLoaderMap;
		}

		public string GetCurrentLevelBundleKey ()
		{
			return currentLevelBundle ?? GetDefaultBundleKey();
		}

		private string GetDefaultBundleKey() {
			string levelBundleKey = "AppStore";
			if(AppStatusManager.CanLoadFromExternDataFolder()) {
				levelBundleKey = "Data";
			}
			return levelBundleKey;
		}

		private string ReadFileText(string fileName) {
			// If the current key is no longer in the map, such as Data after external loading
			// stops being allowed, the indexer throws KeyNotFoundException.
			return GetLevelBundleLoaderMap ()[GetCurrentLevelBundleKey()].ReadFileText(fileName);
		}

        public bool IsPractice() {
            // Compares the stored key only, so this is false while no key has been set.
            return string.Equals(currentLevelBundle, "Practice");
        }
    }
}
