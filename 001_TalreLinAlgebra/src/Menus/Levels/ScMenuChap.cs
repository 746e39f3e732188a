using System.Collections.Generic;
using Ralvania.Profiles;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Levels
{
	/// <summary>
	/// Chapter menu: one row per chapter of the bank with its stars; a locked row is greyed with a padlock. A
	/// release on an open row starts that chapter and opens its level menu.
	/// </summary>
	public class ScMenuChap : ScMenuChapBase
	{
		public static ScMenuChap instance;

		public static bool m_WasAwaken;

		[Inject]
		private ChapterBank chapterBank;

		private readonly List<Rect> m_RChapter = new List<Rect>();

		private Texture2D m_LockTex;

		private Texture2D m_StarTex;

		public static void Awake_LL()
		{
			m_WasAwaken = true;
		}

		public override void Awake()
		{
			base.Awake();
			instance = this;
			Awake_LL();
			CreateBackButton("Intro");
			CreateOptionsButton();
			m_LockTex = Resources.Load("Images/fond/kadna") as Texture2D;
			m_StarTex = Resources.Load("Images/MenuWin2/etoile") as Texture2D;
			for (int i = 0; i < chapterBank.GetNbChapter(); i++)
			{
				// Five rows per column in the standard space, squeezed on screens wider than 4:3.
				Rect r = new Rect(132f + (i / 5) * 400f, (130f + (i % 5) * 100f) * GUIUtility.GetScreenRefRatio(), 360f, 80f);
				m_RChapter.Add(GUIUtility.AdaptToScreenRect(r, false));
				progressionManager.Progression.GetOrCreateBundle().VerifyChapterUnlock(i, CheatsEnabled);
			}
		}

		/// <summary>
		/// Open once unlocked by the previous chapter and the bundle holds the stars the chapter asks for.
		/// </summary>
		private bool IsOpen(int _Chapter)
		{
			Progression.Bundle bundle = progressionManager.Progression.GetOrCreateBundle();
			return CheatsEnabled || (bundle.GetOrCreateChapter(_Chapter).lockState != LockState.Locked && bundle.Stars >= chapterBank.chapters[_Chapter].starsToUnlock);
		}

		public void Update()
		{
			if (InternalUpdate())
				return;
			for (int i = 0; i < m_RChapter.Count; i++)
			{
				if (MouseFinger.TestButtonUp(m_RChapter[i]))
				{
					if (IsOpen(i))
						StartChapter(i);
					else
						AudioManager.PlayClip2D(Resources.Load("Sons/locked_chapter_or_level/locked_chapter3") as AudioClip, 1f);
				}
			}
		}

		protected override void OnGUI()
		{
			base.OnGUI();
			if (isLeavingScene)
				return;
			GUISkin skin = GUI.skin;
			GUI.skin.font = FontManager.GetFontTitle(2).font;
			Color color = GUI.color;
			for (int i = 0; i < m_RChapter.Count; i++)
			{
				Rect r = m_RChapter[i];
				bool open = IsOpen(i);
				GUI.color = open ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.5f);
				GUI.Box(r, TextManager.Instance.Get(chapterBank.chapters[i].name));
				GUI.color = color;
				string stars = progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(i).Stars + "/" + chapterBank.chapters[i].starMax;
				Vector2 size = GUIUtility.MeasureString(stars);
				GUI.Label(new Rect(r.xMax - size.x - r.height, r.center.y - size.y / 2f, size.x, size.y), stars);
				Rect icon = new Rect(r.xMax - r.height * 0.9f, r.y + r.height * 0.1f, r.height * 0.8f, r.height * 0.8f);
				GUI.DrawTexture(icon, open ? m_StarTex : m_LockTex);
			}
			GUI.skin = skin;
			ButtonManager.Instance.OnGUI();
		}

		protected virtual string LevelMenuScene()
		{
			return "ScMenuLevel";
		}

		public void StartChapter(int _Chapter)
		{
			PlayClickButtonSound();
			StartChapter_LL(_Chapter);
			LoadScene(LevelMenuScene());
		}

		public static void StartChapter_LL(int _Chapter)
		{
			ChapterManager.instance.StartChapter(_Chapter);
			LevelBank.Instance.LoadChapter(ChapterManager.instance.currentChapter.prototype);
		}

		/// <summary>
		/// 1 plus the level group of the chapter's last unlocked level, e.g. 3 for level "21"; 1 when none is.
		/// </summary>
		public static int FindLastUnlockedLevelIndexForChapter(IProfile _Profile, Progression _Progression, int _Chapter)
		{
			Progression.Level level = _Progression.GetOrCreateBundle().GetOrCreateChapter(_Chapter).FindLastUnlockedLevel();
			return level == null ? 1 : LevelBank.GetLevel(level.name) + 1;
		}
	}
}
