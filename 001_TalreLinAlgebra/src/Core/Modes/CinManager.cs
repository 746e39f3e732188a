namespace TalreLin.Algebra.Core.Modes
{
	public static class CinManager
	{
		/// <summary>
		/// Names for the cinema screen states of MthDecor.CinemaScreenState.
		/// </summary>
		public static class CineState
		{
			// After the cinematic: the decor rests Invisible once its bars are gone.
			public const MthDecor.CinemaScreenState AfterCine = MthDecor.CinemaScreenState.Invisible;
		}
	}
}
