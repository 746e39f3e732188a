/*
 * A serializable copy of the stored progression, grouped by chapter list. Export turns its three
 * chapter lists into Progression bundles in a fixed order: "AppStore", "Practice", then "AppDB2".
 * The practice bundle's lock and progression.practiceUnlocked both come from UnlockedPractice,
 * while the other two bundles are always opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Algebra.Core.Progression;
using UnityEngine;

[Serializable]
public class PlayerprefProfileProgression
{
	[Serializable]
	public class ChaptersProgress
	{
		public List<Chapter> Chapters;
	}
	
	[Serializable]
	public class Chapter
	{
		public int Index;
		public LockState LockState;
		public bool LastLevelWon;
		public List<Level> Levels;
	}
	
	[Serializable]
	public class Level
	{
		public string NumLevel;
		public LockState LockState;
		public int NbStar;
	}
	
	public ChaptersProgress Chapters_AppStore;
	public ChaptersProgress Chapters_Practice;
	public ChaptersProgress Chapters_AppDB2;
	
	public bool UnlockedPractice;

	/// <summary>
	/// All three chapter lists are read unconditionally, so each must be non-null, and its Chapters
	/// and Levels lists too, or the foreach loops throw NullReferenceException.
	/// </summary>
	public Progression Export() {
		Progression progression = new Progression();

		Progression.Bundle bundleList1 = ExportBundleProgression(Chapters_AppStore);
		Progression.Bundle bundleList2 = ExportBundleProgression(Chapters_Practice);
		Progression.Bundle bundleList3 = ExportBundleProgression(Chapters_AppDB2);

		bundleList1.name = "AppStore";
		bundleList2.name = "Practice";
		bundleList3.name = "AppDB2";

		bundleList1.lockState = LockState.Opened;
		bundleList2.lockState = UnlockedPractice?LockState.Opened:LockState.Locked;
		bundleList3.lockState = LockState.Opened;

		progression.practiceUnlocked = UnlockedPractice;

		progression.bundles.Add(bundleList1);
		progression.bundles.Add(bundleList2);
		progression.bundles.Add(bundleList3);

		return progression;
	}

	/// <summary>
	/// Copies chapters and levels field by field in their stored order. Chapter indexes are copied
	/// as stored rather than recomputed from position.
	/// </summary>
	private Progression.Bundle ExportBundleProgression(ChaptersProgress chaptersProgress) {
		Progression.Bundle bundle = new Progression.Bundle();
		foreach(Chapter chapterSource in chaptersProgress.Chapters) {
			Progression.Chapter chapterTarget = new Progression.Chapter () {
				index=chapterSource.Index,
				lockState=chapterSource.LockState,
				lastLevelWon=chapterSource.LastLevelWon 
			};

			foreach(Level levelSource in chapterSource.Levels) {
				chapterTarget.levels.Add(new Progression.Level() {
					name=levelSource.NumLevel,
					lockState=levelSource.LockState,
					stars=levelSource.NbStar
				});
			}
			bundle.chapters.Add(chapterTarget);
		}
		return bundle;
	}
}
