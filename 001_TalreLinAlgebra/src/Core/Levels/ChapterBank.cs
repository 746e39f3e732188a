/*
 * Loads chapter prototypes from the level bundle manager's JSON chapter-bank data and keeps them,
 * in file order, in a public list. Initialize parses the text and builds one prototype per array
 * entry. Clear empties the list so that the next Initialize loads it again.
 */
using TalreLin.Algebra.Utilities;
using System.Collections.Generic;
using Zenject;

namespace TalreLin.Algebra.Core.Levels
{
	public class ChapterBank: IInitializable
	{
	    private readonly ILevelBundleManager levelBundleManager;

		public readonly List<ChapterPrototype> chapters = new List<ChapterPrototype>();

	    public ChapterBank(ILevelBundleManager levelBundleManager)
	    {
	        this.levelBundleManager = levelBundleManager;
	    }

    	public int GetNbChapter()
    	{
		    return chapters.Count;
    	}

	    public void Clear()
	    {
	        chapters.Clear();
	    }

	    public void Initialize()
	    {
	        // Skips loading when chapters are already present, so a second Initialize adds no
	        // duplicates.
	        if (chapters.Count != 0)
	        {
	            return;
	        }

            // The JSON root must be an array and each element an object, or these casts throw.
            var chaptersData = (List<object>)Json.Deserialize(levelBundleManager.LoadChapterBankData());

            for (int chaptersIndex = 0; chaptersIndex < chaptersData.Count; chaptersIndex++)
            {
                var chapterPrototype = ChapterPrototype.BuildFromJson((IDictionary<string, object>)chaptersData[chaptersIndex]);
                chapters.Add(chapterPrototype);
            }
        }
	}
}
