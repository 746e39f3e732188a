using System;

namespace TalreLin.Algebra.Utilities
{
	/// <summary>
	/// Exact type match: a subclass does not count.
	/// </summary>
	public static class TypeEqualsUtility
	{
		public static bool Equals(Type _A, Type _B)
		{
			return _A == _B;
		}
	}

	/// <summary>
	/// Strict: a type is not a subclass of itself.
	/// </summary>
	public static class IsSubclassUtility
	{
		public static bool IsSubclassOf(Type _Type, Type _Base)
		{
			return _Type.IsSubclassOf(_Base);
		}
	}
}
