/*
 * Chooses which source level files are read from, like the other bundle manager, but adds AppDB2
 * to the map and uses it as the default. Practice is handled as an overlay: a flag makes the
 * effective key read as Practice while the stored key stays untouched. Turning the flag off
 * therefore returns to the earlier bundle. Reads rebuild the loader map each time and use the
 * effective key. Setting a key or toggling the flag fires OnLevelBundleChange with the resulting
 * key.
 */
using System;
using TalreLin.Algebra.App;
using TalreLin.Algebra.FileLoader;
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Levels
{
    public class LevelBundleManager2 : ILevelBundleManager
    {
        public event Action<string> OnLevelBundleChange;
        /// <summary>
        /// The stored bundle, which is changed only by SetLevelBundle.
        /// </summary>
        private string currentLevelBundle = "AppDB2";
        private readonly string bonusBundle = "Practice";
        /// <summary>
        /// While this is true, GetCurrentLevelBundleKey returns bonusBundle regardless of
        /// currentLevelBundle.
        /// </summary>
        private bool useBonusBundle;
        private readonly AppStatusManager appStatusManager;

        private LevelBundleManager2()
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

        public void SetLevelBundleOrDefault(string currentLevelBundle)
        {
            // A Practice key passed in is replaced with AppDB2 before the lookup, so this method
            // never stores Practice.
            if (currentLevelBundle == "Practice")
            {
                currentLevelBundle = "AppDB2";
            }

            List<string> levelBundleKeys = GetLevelBundleKeys();

            int idx = FindIdx(levelBundleKeys, currentLevelBundle);

            // The fallback order is the requested key, then the default key, then the first key
            // the map enumerates.
            if (idx == -1)
            {
                idx = FindIdx(levelBundleKeys, GetDefaultBundleKey());
            }

            if (idx == -1)
            {
                idx = 0;
            }


            string levelBundleKey = levelBundleKeys[idx];

            SetLevelBundle(levelBundleKey);
        }

        public List<string> GetLevelBundleKeys()
        {
            return new List<string>(GetLevelBundleLoaderMap().Keys);
        }

        public string NextLevelBundle()
        {
            string current = GetCurrentLevelBundleKey();
            List<string> list = GetLevelBundleKeys();
            // Starts from the effective key. While the flag is on, that key is Practice, and reads
            // keep using Practice after the new key is stored.
            int idx = FindIdx(list, current) + 1;
            if (idx >= list.Count)
            {
                idx = 0;
            }
            string next = list[idx];
            SetLevelBundle(next);
            return next;
        }

        public void SwitchToPractice()
        {
            useBonusBundle = true;
            // currentLevelBundle is left as it was, so SwitchToDefault restores it.
            OnLevelBundleChange?.Invoke(GetCurrentLevelBundleKey());
        }

        public void SwitchToDefault()
        {
            useBonusBundle = false;
            OnLevelBundleChange?.Invoke(GetCurrentLevelBundleKey());
        }

        private int FindIdx(IReadOnlyList<string> keys, string current)
        {
            int result = -1;
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] == current)
                {
                    result = i;
                }
            }
            return result;
        }

        private void SetLevelBundle(string levelBundle)
        {
            currentLevelBundle = levelBundle;
            if (OnLevelBundleChange != null)
            {
                OnLevelBundleChange(levelBundle);
            }
        }

        private IDictionary<string, IFileLoader> GetLevelBundleLoaderMap()
        {
            Dictionary<string, IFileLoader> levelBundleLoaderMap = new Dictionary<string, IFileLoader>
            {
                {"AppStore", new ResourceFileLoader("LevelAppStore")},
                {"AppDB2", new ResourceFileLoader("LevelDB2")},
                {"Practice", new ResourceFileLoader("LevelPractice")}
            };

            if (AppStatusManager.CanLoadFromExternDataFolder())
            {
                levelBundleLoaderMap.Add("Data", new ExternalDataFileLoader());
            }

            return levelBundleLoaderMap;
        }

        public string GetCurrentLevelBundleKey()
        {
            if (useBonusBundle)
            {
                return bonusBundle;
            }
            return currentLevelBundle;
        }

        /// <summary>
        /// Returns Data when external loading is allowed, and AppDB2 otherwise.
        /// </summary>
        private string GetDefaultBundleKey()
        {
            string levelBundleKey = "AppDB2";
            if (AppStatusManager.CanLoadFromExternDataFolder())
            {
                levelBundleKey = "Data";
            }

            return levelBundleKey;
        }

        private string ReadFileText(string fileName)
        {
            // Uses the effective key, so reads go to Practice while the flag is on.
            return GetLevelBundleLoaderMap()[GetCurrentLevelBundleKey()].ReadFileText(fileName);
        }

        public bool IsPractice()
        {
            // Uses the effective key, so this is true while the flag is on, or when
            // NextLevelBundle has stored Practice.
            return string.Equals(GetCurrentLevelBundleKey(), "Practice");
        }
    }
}
