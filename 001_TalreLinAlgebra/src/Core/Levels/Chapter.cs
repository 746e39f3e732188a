/*
 * Holds the prototype of a started chapter; ChapterManager.StartChapter fills it in.
 */
namespace TalreLin.Algebra.Core.Levels
{
	public class Chapter
	{
		public ChapterPrototype prototype;

		public Chapter()
		{
		}
	}
}
