/*
 * Shows the "dream" win screen from the MenuWinDream prefab: a victory picture, up to three stars
 * that slide in one after another, a play button, and, when the level unlocks a new power,
 * rotating light rays with an avatar message. It has the same life cycle as the other win menu:
 * the constructor caches objects, Open resets the timer and flags, and each OnGUI call reveals
 * more as time passes in 0.2 s steps. The new-power flag is set in Open from the level prototype's
 * m_NewPowerKey. Close and OnDestroy then hide the avatar text only if that flag is set.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Victory
{
	public class WinMenuWin2 : WinMenuBase
	{
		private GameObject m_MenuWinGao;
		private readonly GameObject m_VictoryPic;
		private readonly GameObject m_VictoryRays;
		private readonly GameObject m_Etoile1;
		private readonly GameObject m_Etoile2;
		private readonly GameObject m_Etoile3;
		private readonly GameObject m_ButPlay;

		private readonly Rect m_REtoile1;
		private readonly Rect m_REtoile2;
		private readonly Rect m_REtoile3;
		/// <summary>
		/// Rays rect in reference-screen coordinates, converted to the real screen on every draw.
		/// </summary>
		private readonly Rect m_RVictoryRays;

		/// <summary>
		/// Degrees per second.
		/// </summary>
		private readonly float m_VictoryRaysRotSpeed = 10;
		private readonly float tempo = 0.2f;

		private readonly AudioClip m_AudioVlan;
		private readonly AudioClip m_AudioVlan3;
		
		private float m_StartTime;
		private float m_VictoryRaysRot;

		private readonly Texture2D m_VictoryRaysTex;

		private int m_SizeFontForMessage;

		/// <summary>
		/// Makes sure the avatar text is set only once per Open.
		/// </summary>
		private bool m_IsTextDisplayed;
		
		public bool m_IsNewPowerUnlocked;
		
		public ScPlayBase m_RootScene;
		
		public WinMenuWin2()
		{
			// The rays are looked up under the new instance's own transform, while the other
			// objects below are found by name in the whole scene.
			GameObject menuWinGao = Object.Instantiate(Resources.Load("Prefab/MenuWinDream")) as GameObject;
			
			m_VictoryRays = menuWinGao.transform.Find("VictoryRays").gameObject;
			var guiTexture = m_VictoryRays.GetComponent<LegacyGUIElements.GUITexture>();
			m_VictoryRaysTex = guiTexture.texture as Texture2D;
			// Centres the rays horizontally on the reference screen. The vertical offset is
			// divided by 1.8 instead of 2, so for a height 132 over the reference the top sits at
			// about -73.3 instead of -66.
			float x = -(guiTexture.pixelInset.width - GUIUtility.IpadScreen.x) / 2;
			float y = -(guiTexture.pixelInset.height - GUIUtility.IpadScreen.y) / 1.8f;
			m_RVictoryRays = new Rect(x,y,guiTexture.pixelInset.width,guiTexture.pixelInset.height);
			
			m_Etoile1 = GameObject.Find("Etoile1");
			m_REtoile1 = m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			m_Etoile2 = GameObject.Find("Etoile2");
			m_REtoile2 = m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			m_Etoile3 = GameObject.Find("Etoile3");
			m_REtoile3 = m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			
			m_ButPlay = GameObject.Find("ButPlay");
			m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);

			m_VictoryPic = GameObject.Find("VictoryPic");
			m_VictoryPic.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_VictoryPic.GetComponent<LegacyGUIElements.GUITexture>().pixelInset);
			
			m_AudioVlan = (AudioClip) Resources.Load("Sons/SndEff_A_SnapDetected_star_sound");
			m_AudioVlan3 = (AudioClip) Resources.Load("Sons/SndEff_A_3rd_star_sound");
			
			// -1 means the font has not been picked yet, and it is not reset by Open.
			m_SizeFontForMessage = -1;
		}

		public WinMenuWin2(ScPlayBase _ScRoot): this()
		{
			m_RootScene = _ScRoot;
		}
		
		public override void Open(int _Level, bool _DoTransform)
		{

			HideMenuWinTextures();

			m_StartTime = Time.time;
			m_IsTextDisplayed = false;
			
			// Open only ever sets this flag to true. It is cleared only in Close, so Close must
			// run before reuse.
			if(m_RootScene.levelController.levelPrototype.m_NewPowerKey != "")
			{
				m_IsNewPowerUnlocked = true;	
			}
		}

		public override void Close()
		{
			if(m_Etoile1 == null)
			{
				return;
			}
			
			HideMenuWinTextures();
			
			if (m_IsNewPowerUnlocked)
			{
				// Clears the avatar message that OnGUI set once the rays appeared.
				MthDecorAvatar.GetInstance().HideText();
			}

			m_IsNewPowerUnlocked = false;
		}

		private void HideMenuWinTextures()
		{
			m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
			m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
			m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
			m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
			m_VictoryPic.GetComponent<LegacyGUIElements.GUITexture>().enabled = false;
		}

		public override bool HasFinished()
		{
			return Time.time - m_StartTime > tempo;
		}
		
		/// <summary>
		/// DT2 goes from 0 to 1 over one step. The star starts offset by +200 in x and -600 in y
		/// and moves linearly into finalRect, where it snaps once DT2 reaches 1.
		/// </summary>
		public void MoveStar(float DT2, LegacyGUIElements.GUITexture theguitexture, Rect finalRect)
		{
			if (DT2 >= 1)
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

		private float MeasureThreeMessages()
		{
			return Mathf.Max(GUIUtility.MeasureString(TextManager.Instance.Get("LevelComplete")).x, GUIUtility.MeasureString(TextManager.Instance.Get("UselessMoves")).x, GUIUtility.MeasureString(TextManager.Instance.Get("UselessCards")).x);
		}

		/// <summary>
		/// Steps down from title font 3 until the widest of the three strings fits in the rect
		/// width, stopping at 0.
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

			if (DT > tempo)
			{
				Rect rMessage = new Rect(50 * GUIUtility.AdaptScreenWidthFactor(), Screen.height / 3 - 30, 380 * GUIUtility.AdaptScreenWidthFactor(), 200 * GUIUtility.AdaptScreenHeightFactor());

				GUISkin savSkin = GUI.skin;

				if (m_SizeFontForMessage == -1)
				{
					m_SizeFontForMessage = FindGoodSkinForMessage(rMessage);
				}

				GUI.skin.font = FontManager.GetFontTitle(m_SizeFontForMessage).font;
				
				m_ButPlay.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				// The button is drawn with an empty label.
				ActionFirstPage.DrawButtonText(m_ButPlay, "", ActionFirstPage.TextAlignment.Centered, 0, true, 3);

				GUI.skin = savSkin;
				
				m_VictoryPic.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
			}

			if (m_Etoile1 == null)
			{
				return;
			}

			// Stars unlock at 0.2, 0.4 and 0.6 s, each only if starCount is high enough. Checking
			// the disabled state means each sound plays once per Open.
			if (DT > tempo && m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled == false && levelResult.starCount >= 1)
			{
				m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				AudioManager.PlayClip2D(m_AudioVlan);
			}

			if (m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>().enabled == true)
				MoveStar((DT - tempo) / tempo, m_Etoile1.GetComponent<LegacyGUIElements.GUITexture>(), m_REtoile1);

			if (DT > tempo * 2 && m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled == false && levelResult.starCount >= 2)
			{
				m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				AudioManager.PlayClip2D(m_AudioVlan);
			}

			if (m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>().enabled == true)
				MoveStar((DT - tempo * 2) / tempo, m_Etoile2.GetComponent<LegacyGUIElements.GUITexture>(), m_REtoile2);

			if (DT > tempo * 3 && m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled == false && levelResult.starCount >= 3)
			{
				m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled = true;
				AudioManager.PlayClip2D(m_AudioVlan3);
			}

			if (m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>().enabled == true)
				MoveStar((DT - tempo * 3) / tempo, m_Etoile3.GetComponent<LegacyGUIElements.GUITexture>(), m_REtoile3);

			// The rays and new-power message wait for eight steps, that is 1.6 s, after the stars
			// have settled.
			if (DT > (tempo * 8) && m_IsNewPowerUnlocked)
			{
				// The angle grows by 10 degrees per second, scaled by frame time and once a frame on
				// the repaint event, so the rotation speed does not depend on frame rate.
				if (Event.current.type == EventType.Repaint)
					m_VictoryRaysRot += m_VictoryRaysRotSpeed * Time.deltaTime;
				Rect rectGuiTexture = GUIUtility.AdaptToScreenRect(m_RVictoryRays, false);
				// The rotation is applied around the rect's centre for this single draw and then
				// reversed, so the GUI drawn afterwards is not rotated.
				UnityEngine.GUIUtility.RotateAroundPivot(m_VictoryRaysRot,rectGuiTexture.center);
				GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_RVictoryRays, false),m_VictoryRaysTex);
				UnityEngine.GUIUtility.RotateAroundPivot(-m_VictoryRaysRot,rectGuiTexture.center);

				if (!m_IsTextDisplayed)
				{
					// Passes the level's new-power key to the avatar, and the flag below stops it
					// being set again on later frames.
					MthDecorAvatar.GetInstance().SetText(m_RootScene.levelController.levelPrototype.m_NewPowerKey,float.PositiveInfinity, Color.black, 0, 10,3, true,10f);
					m_IsTextDisplayed = true;
				}
			}
		}

		public override void OnDestroy()
		{
			// The avatar text is hidden only when a new power was flagged as unlocked.
			if (m_IsNewPowerUnlocked)
			{
				MthDecorAvatar.GetInstance().HideText();
			}
		}
	}
}
