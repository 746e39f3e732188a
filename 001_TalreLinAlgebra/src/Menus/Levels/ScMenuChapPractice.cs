namespace TalreLin.Algebra.Menus.Levels
{
	/// <summary>
	/// The chapter menu of the practice bundle: the same list, opening the practice level menu.
	/// </summary>
	public class ScMenuChapPractice : ScMenuChap
	{
		public static new ScMenuChapPractice instance;

		public override void Awake()
		{
			base.Awake();
			instance = this;
		}

		protected override string LevelMenuScene()
		{
			return PrefMgr.m_Game_MenuLevelPractice;
		}
	}
}
