/*
 * Concatenates the given lists, in argument order, into one new list whose capacity is the summed
 * counts.
 */
using System.Collections.Generic;

namespace TalreLin.Algebra.Utilities
{
	public class CollectionsUtility
	{
		static public List<T> AddLists<T>(params List<T>[] lists)
		{
			int totalCount = 0;
			foreach (List<T> list in lists)
			{
				totalCount += list.Count;
			}
			
			List<T> result = new List<T>(totalCount);
			foreach (List<T> list in lists)
			{
				result.AddRange(list);
			}
			
			return result;
		}
	}
}
