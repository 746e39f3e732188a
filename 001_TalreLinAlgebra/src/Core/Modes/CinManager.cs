namespace TalreLin.Algebra.Core.Modes
{
	public static class CinManager
	{
		/// <summary>
		/// Cinema screen states beyond the four of MthDecor.CinemaScreenState.
		/// </summary>
		public static class CineState
		{
			// After the cinematic: a state the decor never takes, as it rests Invisible once its bars are gone
			// and releases the input itself then.
			public const MthDecor.CinemaScreenState AfterCine = (MthDecor.CinemaScreenState)4;
		}
	}
}
