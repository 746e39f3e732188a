namespace TalreLin.Algebra.Utilities
{
	public static class MathUtility
	{
		/// <summary>
		/// Clamps a ratio to 0..1, e.g. 1.3 gives 1 and -0.2 gives 0.
		/// </summary>
		public static float AsPercent(this float _Value)
		{
			return _Value < 0f ? 0f : (_Value > 1f ? 1f : _Value);
		}

		public static int Within(int _Value, int _Min, int _Max)
		{
			return _Value < _Min ? _Min : (_Value > _Max ? _Max : _Value);
		}
	}
}
