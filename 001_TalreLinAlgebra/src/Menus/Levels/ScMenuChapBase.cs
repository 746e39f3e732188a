using System.Collections.Generic;
using TalreLin.Algebra.Core.Levels;
using Zenject;

namespace TalreLin.Algebra.Menus.Levels
{
	/// <summary>
	/// Shared by the chapter menus: the current island (chapter index) of each level bundle and the tap limits
	/// of the menus.
	/// </summary>
	public class ScMenuChapBase : Menu
	{
		public const int NB_ISLANDS = 5;

		// A press counts as a tap when released within this many seconds and standard pixels.
		public static float m_TimeMaxClic = 0.3f;
		public static float m_DistMaxClic = 20f;

		public static bool CheatsEnabled = false;

		private static readonly Dictionary<string, int> m_CurrentIsland = new Dictionary<string, int>();

		[Inject]
		protected ILevelBundleManager levelBundleManager;

		public static void SetCurrentIsland(int _Island, string _LevelBundle)
		{
			m_CurrentIsland[_LevelBundle] = _Island;
		}

		public static int GetCurrentIsland(string _LevelBundle)
		{
			int island;
			return m_CurrentIsland.TryGetValue(_LevelBundle, out island) ? island : 0;
		}

		// Lists scroll by dragging; the Up/Down buttons are not offered.
		public static bool IsFeaturedShowButtonScrolling()
		{
			return false;
		}
	}
}
