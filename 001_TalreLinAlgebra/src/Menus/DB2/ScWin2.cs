/*
 * Chapter-win screen. Start marks the chapter at index m_NumChapter − 1 as won, checks chapter
 * unlocks, saves progress, and records the current island. It also sizes the dragon image and
 * plays the win sound. While active, Update plays a damped bounce on the dragon and returns to the
 * chapter menu on a Fire1 press. OnDestroy releases the dragon texture.
 */
using System;
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.AgeGate;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using TalreLin.Algebra.Audio;
using Random = UnityEngine.Random;
using Zenject;
using TalreLin.Algebra.Menus.Levels;

namespace TalreLin.Algebra.Menus.DB2
{
	public class ScWin2 : Menu
	{
		[Inject]
		private ILevelBundleManager levelBundleManager;

		/// <summary>
		/// Chapter number; Start uses m_NumChapter − 1 as the won chapter's index and passes the
		/// plain value to VerifyChapterUnlock and SetCurrentIsland.
		/// </summary>
		public int m_NumChapter = 1;

		private GameObject m_Dragon;

		/// <summary>
		/// A 2×2 inset centred on the anchor, applied at Start, so the dragon is tiny until the
		/// animation sets its real inset.
		/// </summary>
		private readonly Rect m_DragonRect = new Rect(-1f, -1f, 2f, 2f);

		private GUISkin m_TextSkin;

		public Color m_TextColor = new Color(1f, 0.75f, 0f);

		private float m_StartTime;

		private Rect m_DragonRectFinal;

		public AgeGatePopUp m_AgeGatePopUp;

		private static readonly string[] FBNames = new string[5]
		{
			"Playing a game...",
			"But... But...",
			"Why didn't anyone told me",
			"Algebra is easy!",
			"I rule Algebra!"
		};

		private static readonly string[] FBCaptions = new string[5]
		{
			"... and learning at the same time",
			"this was Maths!",
			"that Maths is just like a game ?",
			"I wish more games like this!",
			"I am done with my Algebra homework. And you?"
		};

		private void Start()
		{
			m_TextSkin = FontManager.GetFontTitle(3);
			// The win is recorded before VerifyChapterUnlock runs, and Save comes last, so both
			// changes are persisted.
			progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(this.m_NumChapter - 1).lastLevelWon = true;
			progressionManager.Progression.GetOrCreateBundle().VerifyChapterUnlock(this.m_NumChapter, cheatsEnabled: false);
			progressionManager.Save();
			ScMenuChapBase.SetCurrentIsland(this.m_NumChapter, levelBundleManager.GetCurrentLevelBundleKey());
			this.m_Dragon = GameObject.Find("Dragon");
			// Small screens draw the dragon at twice its texture size.
			float num = 1f;
			if (appStatusManager.screen == AppStatusManager.Screen.Small)
			{
				num = 2f;
			}
			if (this.m_Dragon != null)
			{
				this.m_DragonRectFinal.width = this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture.width * num;
				this.m_DragonRectFinal.height = this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture.height * num;
				// Centres the rect on the anchor; a 256-px texture doubled to 512 gives x = −256.
				this.m_DragonRectFinal.x = (0f - this.m_DragonRectFinal.width) / 2f;
				this.m_DragonRectFinal.y = (0f - this.m_DragonRectFinal.height) / 2f;
				this.m_DragonRectFinal = GUIUtility.AdaptToScreenRect(this.m_DragonRectFinal);
				this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(this.m_DragonRect);
			}
			FindAndAdaptToScreenRect("Background");
			this.m_StartTime = Time.time;
			AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/win_chapter_alt"));
			this.m_AgeGatePopUp = new AgeGatePopUp();
		}

		private void UpdateScWin()
		{
			float num = Time.time - this.m_StartTime;
			// Scale s(t) = 1 − e^(−t/0.6)·sin(6t) starts at 1 and settles at 1. It dips to about
			// 0.35 at t ≈ 0.26 s and overshoots to about 1.27 near t ≈ 0.79 s. Scaling x and y by
			// the same factor keeps the dragon centred.
			float num2 = 1f - Mathf.Exp((0f - num) / 0.6f) * Mathf.Sin(num * 6f);
			Rect pixelInset = default(Rect);
			pixelInset.x = this.m_DragonRectFinal.x * num2;
			pixelInset.y = this.m_DragonRectFinal.y * num2;
			pixelInset.width = this.m_DragonRectFinal.width * num2;
			pixelInset.height = this.m_DragonRectFinal.height * num2;
			this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = pixelInset;
			this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = true;
			// A press in the first 0.1 s is ignored, so it doesn't skip the screen.
			if (num > 0.1f && Input.GetButtonDown("Fire1"))
			{
				LoadScene(PrefMgr.m_Game_MenuChapitre);
			}
		}

		public void Update()
		{
			// The animation and back handling run while the age gate is open or the base menu's
			// InternalUpdate returns true.
			if (m_AgeGatePopUp.IsOpened || InternalUpdate())
			{
				UpdateScWin();
				// The back input closes an open age gate.
				if (IsUserTriggersBack() && m_AgeGatePopUp.IsOpened)
				{
					m_AgeGatePopUp.Reset();
				}
			}
		}

		/// <summary>
		/// Card textures are flushed first, so UnloadUnusedAssets can then free them as
		/// unreferenced.
		/// </summary>
		public static void HandleRateButton()
		{
			CardPrototypeBank.FlushAllTexture();
			Resources.UnloadUnusedAssets();
		}

		protected override void OnGUI()
		{
			base.OnGUI();
			if (!base.isLeavingScene)
			{
				GUISkin skin = GUI.skin;
				Color color = GUI.color;
				GUI.skin.font = m_TextSkin.font;
				GUI.color = m_TextColor;
				_ = 10f;
				throw new Exception("This class isn't in use. If we ever reenable it, we should fix the text localization below to use parametrized values");
			}
		}

		private void OnDestroy()
		{
			// The GUITexture's reference is cleared before the texture is destroyed, so it no
			// longer points at a destroyed object.
			if (this.m_Dragon != null && this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture != null)
			{
				Texture2D tex = (Texture2D)(object)this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture;
				this.m_Dragon.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture = null;
				TextureUtility.DestroyTex(ref tex);
			}
		}
	}
}
