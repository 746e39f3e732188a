/*
 * Shows the level-complete screen: three result lines with tick marks, up to three stars that
 * slide in one after another with a sound, a "play next" button, and an explosion animation that
 * runs alongside. The constructor instantiates the MenuWin prefab and caches its star and button
 * objects, textures and sounds. Open hides the textures, records the start time and starts the
 * explosion. Each OnGUI call then works out elapsed time against the 0.2 s step and reveals more,
 * reading the star count and result flags from m_RootScene.levelResult. Close hides everything
 * again, and OnDestroy ends the explosion.
 */
using System;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Victory
{
	public class WinMenu : WinMenuBase
	{
		private readonly AppStatusManager appStatusManager;

		private readonly GameObject m_Etoile1;
		private readonly GameObject m_Etoile2;
		private readonly GameObject m_Etoile3;
		private readonly GameObject m_ButPlay;
		
		private readonly Rect m_REtoile1;
		private readonly Rect m_REtoile2;
		private readonly Rect m_REtoile3;

		private readonly AudioClip m_AudioVlan;
		private readonly AudioClip m_AudioVlan3;
		
		private bool m_LastVlan;
		private float m_StartTime;

		private readonly Texture2D m_PointilleTex;
		private readonly Texture2D m_TickTex;
		private readonly Texture2D m_CrossTex;
		
		private readonly ActionAnimExplosion m_ActionAnimExplosion;

		/// <summary>
		/// Step length in seconds. The text appears after one step, and star n appears after n
		/// steps and takes one more step to reach its place, so with three stars the last one
		/// settles at 0.8 s.
		/// </summary>
		private readonly float tempo = 0.2f;

		/// <summary>
		/// -1 means the font index has not been picked yet. It is picked once, on the first OnGUI
		/// that draws text, and kept for this instance because Open does not reset it.
		/// </summary>
		private int m_SizeFontForMessage;

		/// <summary>
		/// Must be set before OnGUI runs, since OnGUI reads levelResult from it. Only the
		/// two-argument constructor sets it.
		/// </summary>
		public ScPlayBase m_RootScene;

		public WinMenu(AppStatusManager appStatusManager)
		{
			this.appStatusManager = appStatusManager;

			// The prefab must exist in the scene before the GameObject.Find calls below, which
			// look up its children by name.
			UnityEngine.Object.Instantiate(Resources.Load("Prefab/MenuWin"));
			
			m_PointilleTex = (Texture2D)Resources.Load("Images/Fx/pointill");
			m_TickTex = (Texture2D)Resources.Load("Images/Fx/Tick64");
			m_CrossTex = (Texture2D) Resources.Load("Images/Fx/Cross64");
			
			m_Etoile1 = GameObject.Find("Etoile1");
			// The chained assignment writes the screen-adapted inset back to the star and also
			// keeps it as the star's resting rect, which MoveStar uses as its target.
			m_REtoile1 = m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			m_Etoile2 = GameObject.Find("Etoile2");
			m_REtoile2 = m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			m_Etoile3 = GameObject.Find("Etoile3");
			m_REtoile3 = m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			
			m_ButPlay = GameObject.Find("ButPlay");
			m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			
			// GetScreenRect measures y from the bottom of the screen, so y is flipped into
			// top-down GUI coordinates. For example, with a screen height of 768, y 100 and height
			// 64, the result is 768 - 100 - 64 = 604.
			m_RButtonPlayNext = m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().GetScreenRect();
			m_RButtonPlayNext.y = Screen.height - m_RButtonPlayNext.y - m_RButtonPlayNext.height;
			
			m_AudioVlan = (AudioClip) Resources.Load("Sons/SndEff_A_SnapDetected_star_sound");
			m_AudioVlan3 = (AudioClip) Resources.Load("Sons/SndEff_A_3rd_star_sound");

			m_ActionAnimExplosion = new ActionAnimExplosion(appStatusManager);
			
			m_SizeFontForMessage = -1;
		}

		public WinMenu(ScPlayBase root, AppStatusManager appStatusManager): this(appStatusManager)
		{
			m_RootScene = root;
		}

		/// <summary>
		/// Hiding all four textures here lets the star reveal in OnGUI start again. Each star is
		/// shown only while its texture is disabled, so each star sound plays once per Open.
		/// </summary>
		public override void Open(int _Level, bool _DoTransform)
		{
			
			m_LastVlan = false;
			
			HideMenuWinTextures();

			m_StartTime = Time.time;
			
			m_ActionAnimExplosion.StartAction(_Level,_DoTransform);
		}

		public override void Close()
		{
			// With Unity's == operator, a destroyed object also compares equal to null, so there
			// is nothing left to hide.
			if(m_Etoile1 == null)
			{
				return;
			}
			
			HideMenuWinTextures();
		}
		
		private void HideMenuWinTextures()
		{
			m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
			m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
			m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
			m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
		}


		/// <summary>
		/// True once the first step has passed, which is the same moment OnGUI starts drawing the
		/// text.
		/// </summary>
		public override bool HasFinished()
		{
			return Time.time - m_StartTime > tempo;
		}
		
		/// <summary>
		/// DT2 runs from 0 to 1 over one step. The star starts offset by +200 in x and -600 in y
		/// and moves linearly to finalRect. At DT2 0.5 the offsets are +100 and -300, and from 1
		/// onward it is snapped exactly onto finalRect.
		/// </summary>
		public void MoveStar(float DT2, LegacyGUIElements.GUITexture theguitexture,Rect finalRect )
		{
			if(DT2 >= 1)
			{
				theguitexture.pixelInset = finalRect;
			}
			else
			{
				Rect tempRect = theguitexture.pixelInset;
				tempRect.x = finalRect.x + (1 - DT2) * 200;
				tempRect.y = finalRect.y - (1 - DT2) * 600;
				theguitexture.pixelInset = tempRect;
			}
		}

		/// <summary>
		/// Places the mark just right of the message rect, at the same top, sized to the tick
		/// texture scaled to the screen. The cross is not measured separately.
		/// </summary>
		private Rect TickOrCrossTextureRect(Rect _RMessage)
		{
			return new Rect(_RMessage.x + _RMessage.width,_RMessage.y,m_TickTex.width * GUIUtility.AdaptScreenWidthFactor(),m_TickTex.height * GUIUtility.AdaptScreenHeightFactor());
		}

		private float MeasureThreeMessages()
		{
			return Mathf.Max(GUIUtility.MeasureString(TextManager.Instance.Get("LevelComplete")).x ,GUIUtility.MeasureString(TextManager.Instance.Get("UselessMoves")).x,GUIUtility.MeasureString(TextManager.Instance.Get("UselessCards")).x);
		}

		/// <summary>
		/// Starts at title font 3 and steps down while the widest of the three localized strings is
		/// wider than the message rect. It stops at 0 even if that font still does not fit.
		/// </summary>
		private int FindGoodSkinForMessage(Rect RMessage)
		{
			int skinInd = 3;
			GUI.skin.font = FontManager.GetFontTitle(skinInd).font;
			while (skinInd > 0 && MeasureThreeMessages() > RMessage.width)
			{
				skinInd--;
				GUI.skin.font = FontManager.GetFontTitle(skinInd).font;
			}
			return skinInd;
		}
		
		public override void OnGUI()
		{
			float DT = Time.time - m_StartTime;

			LevelResult levelResult = m_RootScene.levelResult;

			if(DT > tempo)
			{
			
				// The left edge and size scale with the screen factors. The top is a third of the
				// screen height, using integer division, minus 30 pixels: for a height of 768 that
				// gives 256 - 30 = 226.
				Rect rMessage = new Rect(50 * GUIUtility.AdaptScreenWidthFactor(), Screen.height / 3 - 30, 380 * GUIUtility.AdaptScreenWidthFactor(),200 * GUIUtility.AdaptScreenHeightFactor());
			
				GUISkin savSkin = GUI.skin;

				if (m_SizeFontForMessage == -1)
				{
					m_SizeFontForMessage = FindGoodSkinForMessage(rMessage);
				}

				GUI.skin.font = FontManager.GetFontTitle(m_SizeFontForMessage).font;

				GUI.Label( rMessage , TextManager.Instance.Get("LevelComplete"));
				Rect RToTick = rMessage;
				// The first line always gets a tick.
				GUI.DrawTexture(TickOrCrossTextureRect(rMessage),TickOrCrossTexture(true));
				rMessage.y += 100 * GUIUtility.AdaptScreenHeightFactor();
				Rect RToTickBis = rMessage;
				GUI.Label(rMessage, TextManager.Instance.Get("UselessCards"));
				// The second line gets a tick only for a fully simplified level and gets no mark
				// otherwise.
				if (levelResult.WasFullySimplified())
				{
					GUI.DrawTexture(TickOrCrossTextureRect(rMessage), m_TickTex);
				}
				rMessage.y += 100 * GUIUtility.AdaptScreenHeightFactor();
				GUI.Label(rMessage, TextManager.Instance.Get("UselessMoves"));
				// The third line needs both full simplification and no useless moves.
				if (levelResult.WasFullySimplified() && levelResult.HadNoUselessMoves())
				{
					GUI.DrawTexture(TickOrCrossTextureRect(rMessage), m_TickTex);
				}
				
				// Dotted separators go 80 scaled pixels below the tops of the first and second
				// lines, between the rows, which are 100 scaled pixels apart.
				RToTick.y += 80 * GUIUtility.AdaptScreenHeightFactor();
				RToTick.width = m_PointilleTex.width * GUIUtility.AdaptScreenWidthFactor();
				RToTick.height = m_PointilleTex.height * GUIUtility.AdaptScreenHeightFactor();
				GUI.DrawTexture(RToTick, m_PointilleTex);
			
				RToTickBis.y += 80 * GUIUtility.AdaptScreenHeightFactor();
				RToTickBis.width = m_PointilleTex.width * GUIUtility.AdaptScreenWidthFactor();
				RToTickBis.height = m_PointilleTex.height * GUIUtility.AdaptScreenHeightFactor();
				GUI.DrawTexture(RToTickBis, m_PointilleTex);
			
				m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				ActionFirstPage.DrawButtonText(m_ButPlay,"Win.PlayNext", ActionFirstPage.TextAlignment.Centered,0,true,3);
				
				// Restores the skin reference saved before the font changes above.
				GUI.skin = savSkin;
			}
			

			if(m_Etoile1 == null)
			{
				return;
			}
			// Stars are gated by both time and star count, so with a starCount of 2 only the first
			// two appear, at 0.2 s and 0.4 s.
			if (DT > tempo && m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled == false && levelResult.starCount >= 1)
			{
				m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				AudioManager.PlayClip2D(m_AudioVlan);
			}
			if (m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled == true)
				MoveStar((DT-tempo)/tempo, m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>(), m_REtoile1);
			
			if (DT > tempo * 2 && m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled == false && levelResult.starCount >= 2)
			{
				m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				AudioManager.PlayClip2D(m_AudioVlan);
			}
			if (m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled == true)
				MoveStar((DT-tempo*2)/tempo, m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>(), m_REtoile2);
			
			// The third star uses its own clip, while the first two share one.
			if (DT > tempo * 3 && m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled == false && levelResult.starCount >= 3)
			{
				m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				AudioManager.PlayClip2D(m_AudioVlan3);
			}
			if (m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled == true)
				MoveStar((DT-tempo*3)/tempo, m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>(), m_REtoile3);

			// Forwarded on every call, so the explosion started in Open keeps drawing.
			m_ActionAnimExplosion.OnGUI();
		}

		private Texture2D TickOrCrossTexture(bool success)
		{
			if (success)
			{
				return m_TickTex;
			}
			else
			{
				return m_CrossTex;
			}
		}
		
		/// <summary>
		/// The explosion was created in the constructor, so this ends it whether or not Open was
		/// ever called.
		/// </summary>
		public override void OnDestroy()
		{
			if (m_ActionAnimExplosion != null)
			{
				m_ActionAnimExplosion.EndAction();
			}
		}
	}
}
