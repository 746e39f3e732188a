/*
 * Holds the level list of one chapter and answers queries about it. LoadChapter reads the chapter
 * text through the injected bundle manager and deserializes it into a map. For one game mode it
 * then renumbers the level ids, and Load groups the entries into levelInfos by the first digit of
 * each id. Instance methods read the raw "levels" list in the map, while the static helpers read
 * levelInfos through the static Instance. The constructor and Initialize set Instance, and Dispose
 * clears it. LoadChapter must run before any query, because the map stays null until then.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Core;

namespace TalreLin.Algebra.Core.Levels
{
	public class LevelBank : IInitializable, System.IDisposable
	{
        /// <summary>
        /// The static helpers below dereference this, and of them only GetSubLevelId checks it for
        /// null first.
        /// </summary>
        public static LevelBank Instance { get; private set; }

        /// <summary>
        /// name holds the full level id string, for example "01".
        /// </summary>
        public class SubLevelInfo
        {
            public readonly string name = string.Empty;

            public SubLevelInfo(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// The sub-levels whose ids share one first digit, kept in file order.
        /// </summary>
        public class LevelInfo
        {
            public readonly List<SubLevelInfo> subLevels = new List<SubLevelInfo>();
        }

        /// <summary>
        /// Indexed by the first digit of the level id, and cleared and rebuilt by Load on every
        /// chapter load.
        /// </summary>
        public readonly List<LevelInfo> levelInfos = new List<LevelInfo>();

        private readonly ILevelBundleManager levelBundleManager;

        private string fileName;
        private IDictionary<string, object> chapterDataMap;

        public LevelBank(ILevelBundleManager levelBundleManager)
        {
            this.levelBundleManager = levelBundleManager;
            Instance = this;
        }

        public void Initialize()
        {
            Instance = this;
        }

        public void Dispose()
        {
            Instance = null;
        }

        public List<object> GetLevelsData()
		{
			// The as cast yields null rather than throwing when "levels" is not a List<object>.
			return chapterDataMap["levels"] as List<object>;
		}

		public void LoadChapter (ChapterPrototype chapter)
		{
			fileName = chapter.file;

			// read level file into string
			string fileText = levelBundleManager.ReadChapterText (fileName);

			// make into data map
			chapterDataMap = (IDictionary<string, object>)Json.Deserialize (fileText);

            // Renumbering must happen before Load, because Load groups entries by the first digit
            // of the id.
            if (PrefMgr.m_Game == PrefMgr.Game.MISSION_OMI)
            {
                ChangeLevelIDFormat();
            }

            Load();
        }

		public LevelPrototype LoadLevelById (string levelId, bool onCreateEquation = true)
		{
			IDictionary<string, object> levelMap;
			levelMap = FindLevelData (levelId);

			// fileName comes from the most recent LoadChapter call.
			LevelPrototype level = LevelPrototype.BuildFromJson (levelMap, fileName, levelId, onCreateEquation);
			return level;
		}

		private IDictionary<string, object> FindLevelData(string levelId)
		{
			// Resolves levels[index]["config"]. An unknown id makes FindLevelIdx return -1, and
			// the list indexer then throws ArgumentOutOfRangeException.
			return (IDictionary<string, object>)((IDictionary<string, object>)((List<object>)chapterDataMap["levels"])[FindLevelIdx(levelId)])["config"];
		}

		public int NbLevels()
		{
			return ((List<object>)chapterDataMap["levels"]).Count;

		}

		public string FindLevelId(int levelIndex)
		{
			return (string)((IDictionary<string, object>)((List<object>)chapterDataMap["levels"])[levelIndex])["levelId"];
		}

        /// <summary>
        /// Linear scan that returns the position of the first entry whose levelId matches, or -1
        /// after logging.
        /// </summary>
        public int FindLevelIdx(string levelId)
        {
            List<object> levels = (List<object>)chapterDataMap["levels"];
            int result = 0;

            foreach (IDictionary<string, object> level in levels)
            {
                if ((string)level["levelId"] == levelId) {
                    return result;
                }
                result++;
            }
            Debug.Log("Level Not Found : (" + levelId + ")");
            return -1;
        }

        /// <summary>
        /// Sums the stars of every sub-level id in levelInfos. Each id is resolved through the
        /// progression's bundle and the chapter whose id is currentChapterId. Empty groups
        /// contribute nothing, because GetNbSubLevel is 0 for them.
        /// </summary>
        public static int GetCurrentChapterStars(Progression.Progression progression)
        {
            int nbStars = 0;
            for (int i = 0; i < GetNbLevel(); ++i)
            {
                for (int j = 0; j < GetNbSubLevel(i); j++)
                {
                    string levelId = GetSubLevelId(i, j);
                    Progression.Progression.Level level = progression.GetOrCreateBundle().GetOrCreateChapter(ChapterManager.instance.currentChapterId).GetOrCreateLevel(levelId);
                    nbStars += level.stars;
                }
            }
            return nbStars;
        }

        /// <summary>
        /// Rewrites ids in place as a group digit followed by a position, splitting the levels into
        /// 7 groups as evenly as possible, with the first remainder groups one larger. With 17
        /// levels, minNbrPerCategory is 2 and nbrCategoryThatCanAdd is 3. Groups 0 to 2 get 3 ids
        /// each (00, 01, 02 and so on), and groups 3 to 6 get 2 each, giving 9 + 8 = 17.
        /// </summary>
        private void ChangeLevelIDFormat()
        {
            List<object> levels = (List<object>)chapterDataMap["levels"];

            if (levels.Count == 0)
            {
                return;
            }

            // Only the first entry is checked; an id of length 2 there means the list is taken as
            // already renumbered.
            if (((string)((IDictionary<string, object>)levels[0])["levelId"]).Length == 2)
            {
                return;
            }

            int totalCount = levels.Count;

            // With 7 or fewer levels, the ids are left unchanged.
            if (totalCount > 7)
            {
                int increment = 0;
                int categoryCount = 0;
                int minNbrPerCategory = totalCount / 7;
                int nbrCategoryThatCanAdd = totalCount - (minNbrPerCategory * 7);
                

                foreach (IDictionary<string, object> level in levels)
                {
                    string newId = increment.ToString() + categoryCount.ToString();
                    level["levelId"] = newId;

                    categoryCount++;


                    bool shouldReset = false;

                    // The first nbrCategoryThatCanAdd groups each take one extra level before
                    // moving on.
                    if(increment < nbrCategoryThatCanAdd)
                    {
                        shouldReset = categoryCount >= minNbrPerCategory + 1;
                    }
                    else
                    {
                        shouldReset = categoryCount >= minNbrPerCategory;
                    }

                    if (shouldReset)
                    {
                        increment++;
                        categoryCount = 0;
                    }
                }
            }
        }


        /// <summary>
        /// Groups are created up to the highest first digit seen, so a skipped digit leaves an
        /// empty LevelInfo. For example, ids 00, 01 and 20 give three groups holding 2, 0 and 1
        /// sub-levels.
        /// </summary>
        private void Load()
		{
			levelInfos.Clear ();
			foreach (IDictionary<string, object> element in (List<object>)chapterDataMap["levels"]) {
				string levelId = (string)element ["levelId"];
				int level = GetLevel (levelId);

                while (levelInfos.Count <= level)
                {
                    levelInfos.Add(new LevelInfo());
                }

                SubLevelInfo subLevel = new SubLevelInfo(levelId);
                levelInfos[level].subLevels.Add(subLevel);
			}
		}

        /// <summary>
        /// Reads only the first character. A non-digit throws FormatException, and an empty id
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static int GetLevel(string levelId)
        {
            return int.Parse(levelId[0].ToString());
        }

        public static int GetSubLevel(string levelId)
        {
            return int.Parse(levelId[1].ToString());
        }

        public static int GetNbLevel()
        {
            return Instance.levelInfos.Count;
        }

        /// <summary>
        /// Group indexes at or past the count return 0 instead of throwing.
        /// </summary>
        public static int GetNbSubLevel(int levelId)
        {
            if(levelId >= GetNbLevel()) {
                return 0;
            }

            return Instance.levelInfos[levelId].subLevels.Count;
        }

        /// <summary>
        /// Returns null when there is no bank or either index is at or past its count; otherwise it
        /// returns the full stored id.
        /// </summary>
        public static string GetSubLevelId(int levelId, int subLevelIdx)
        {
            if (Instance == null || Instance.levelInfos == null)
            {
                return null;
            }

            if(levelId >= GetNbLevel()) {
                return null;
            }
            if(subLevelIdx >= GetNbSubLevel(levelId)) {
                return null;
            }

            return Instance.levelInfos[levelId].subLevels[subLevelIdx].name;
        }

        /// <summary>
        /// Returns the same stored id as GetSubLevelId for the same indexes.
        /// </summary>
        public static string GetSubLevelFilename(int levelId, int subLevelId)
        {
            if (levelId >= GetNbLevel())
            {
                return null;
            }
            if (subLevelId >= GetNbSubLevel(levelId))
            {
                return null;
            }

            return Instance.levelInfos[levelId].subLevels[subLevelId].name;
        }

        public static int CountAllSubLevel()
        {
            int count = 0;
            for (int i = 0; i < Instance.levelInfos.Count; i++)
            {
                count += Instance.levelInfos[i].subLevels.Count;
            }

            return count;
        }
    }
}
