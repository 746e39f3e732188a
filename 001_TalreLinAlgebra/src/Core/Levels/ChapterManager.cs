/*
 * Starts chapters by index from the chapter bank and exposes itself through a static instance that
 * Initialize sets and Dispose clears.
 */
using TalreLin.Algebra.Utilities;
using System;
using Zenject;

namespace TalreLin.Algebra.Core.Levels
{
	public class ChapterManager : IInitializable, IDisposable
	{
		public static ChapterManager instance;

		private readonly ChapterBank chapterBank;

		public ChapterManager(ChapterBank chapterBank)
		{
			this.chapterBank = chapterBank;
		}

		public Chapter currentChapter;
		public int currentChapterId;

		public void StartChapter(int index)
		{
			// An index past the end is clamped to the last chapter: with 5 chapters, 7 becomes 4.
			// With an empty bank it becomes -1 and the list access throws.
			if (index >= chapterBank.GetNbChapter())
			{
				index = chapterBank.GetNbChapter()-1;
			}

			currentChapterId = index;
			currentChapter = new Chapter {prototype = chapterBank.chapters[index]};
		}

		public void Initialize()
		{
			instance = this;
		}

		public void Dispose()
		{
			instance = null;
		}
	}
}
