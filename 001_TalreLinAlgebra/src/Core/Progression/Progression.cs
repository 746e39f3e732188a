/*
 * Serializable player progress made of a tree of bundles, each holding chapters, each holding
 * levels, plus a generation counter, the current bundle key and a practice flag. Get-or-create
 * methods look items up by name or index and append missing ones, so the tree grows as content is
 * reached. A new chapter or level starts Opened only when it is first in its list, otherwise
 * Locked. Setting a chapter's LockState property passes the state on to its levels, and star
 * totals add up from levels to chapters to bundles.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.Algebra.Core.Progression
{
	[System.Serializable]
	public class Progression
	{
		public int generation;
		public List<Bundle> bundles = new List<Bundle>(5);
		public string currentBundle;
		public bool practiceUnlocked;

		public int GetCompleteLevelCount()
		{
			int completeLevelCount = 0;

			for (int bundleIndex = 0; bundleIndex < bundles.Count; ++bundleIndex)
			{
				Bundle bundle = bundles[bundleIndex];

				for (int chapterIndex = 0; chapterIndex < bundle.chapters.Count; ++chapterIndex)
				{
					Chapter chapter = bundle.chapters[chapterIndex];

					for (int levelIndex = 0; levelIndex < chapter.levels.Count; ++levelIndex)
					{
						Level level = chapter.levels[levelIndex];
						// A level counts as complete when its lock state is the enum's zero value;
						// any other state adds 0.
						completeLevelCount += (level.LockState != default(LockState)) ? 0 : 1;
					}
				}
			}

			return completeLevelCount;
		}

		public Bundle GetBundle(string bundleName)
		{
			// Returns null when no bundle matches; with duplicate names the first one wins.
			return bundles.FirstOrDefault(bundle => bundle.name == bundleName);
		}

		public Bundle GetOrCreateBundle()
		{
			return GetOrCreateBundle(currentBundle);
		}

		public Bundle GetOrCreateBundle(string bundleName)
		{
			Bundle bundle = GetBundle(bundleName);

			if (bundle == null)
			{
				// The new bundle keeps the field default Locked, and Last() returns it because it
				// was just appended.
				bundles.Add(new Bundle {name = bundleName, chapters = new List<Chapter>(10)});
				bundle = bundles.Last();
			}

			return bundle;
		}

		[System.Serializable]
		public class Bundle: IProgressionItem
		{
			public string name;
			public LockState lockState = LockState.Locked;
			public List<Chapter> chapters = new List<Chapter>(5);

			public Chapter GetOrCreateChapter(int index)
			{
				Chapter chapter = chapters.FirstOrDefault(item => item.index == index);

				if (chapter == null)
				{
					// Creation order decides the lock state, not the index: if chapter 3 is
					// created first in an empty bundle, it is the one that opens.
					chapters.Add(new Chapter {index = index, lockState = (chapters.Count == 0) ? LockState.Opened : LockState.Locked});
					chapter = chapters.Last();
				}

				return chapter;
			}

			#region IProgressionItem

			public LockState LockState
			{
				get { return lockState; }
				set { lockState = value; }
			}

			public int Stars
			{
				get { return chapters.Sum(chapter => chapter.Stars); }
			}

			#endregion IProgressionItem

			/// <summary>
			/// Opens a chapter once the previous chapter's last level was won, or when cheats are
			/// on. Chapter 0 and chapters already Opened are left as they are. Both this chapter
			/// and the previous one are created if missing.
			/// </summary>
			public void VerifyChapterUnlock(int chapter, bool cheatsEnabled = false)
			{
				var currentChapter = GetOrCreateChapter(chapter);
				if (chapter == 0 || currentChapter.LockState == LockState.Opened)
					return;

				if (!GetOrCreateChapter(chapter - 1).lastLevelWon && !cheatsEnabled)
					return;

				// Assigns the field rather than the property, so the chapter's levels keep their
				// own lock states.
				if (currentChapter.lockState == LockState.Locked)
				{
					currentChapter.lockState = LockState.Opened;
				}
			}
		}

		[System.Serializable]
		public class Chapter: IProgressionItem
		{
			public int index;
			public List<Level> levels = new List<Level>(25);
			public bool lastLevelWon;
			public LockState lockState;

			#region IProgressionItem

			public LockState LockState
			{
				get { return lockState; }
				set
				{
					lockState = value;

					// Setting the property gives every level in the chapter the same state.
					foreach (var level in levels)
					{
						level.LockState = value;
					}
				}
			}

			public int Stars
			{
				get { return levels.Sum(level => level.Stars); }
			}

			#endregion IProgressionItem

			public Level GetOrCreateLevel(string name)
			{
				Level level = levels.FirstOrDefault(_level => _level.name == name);

				if (level == null)
				{
					// The first level added opens; later ones start Locked, and each starts with
					// zero stars.
					levels.Add(new Level {name = name, stars = 0, lockState = (levels.Count == 0 ? LockState.Opened : LockState.Locked)});
					level = levels.Last(); 
				}

				return level;
			}

			/// <summary>
			/// Walks levels in list order and returns the last one before the first Locked level.
			/// For Opened, Opened, Locked, Opened it returns the second level. It returns null for
			/// an empty list or when the first level is Locked.
			/// </summary>
			public Level FindLastUnlockedLevel()
			{
				Level lastFound = null;

				foreach (var level in levels)
				{
					if (level.LockState == Core.Progression.LockState.Locked) break;
					lastFound = level;
				}
				
				return lastFound;
			}
		}

		[System.Serializable]
		public class Level: IProgressionItem
		{
			public string name;
			public int stars;
			public LockState lockState;

			#region IProgressionItem

			public LockState LockState
			{
				get { return lockState; }
				set { lockState = value; }
			}

			public int Stars
			{
				get { return stars; }
			}

			#endregion IProgressionItem
		}
	}
}
