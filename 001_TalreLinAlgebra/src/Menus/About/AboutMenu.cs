/*
 * Shows the About screen: tappable buttons that open external pages, plus a toggle between a
 * privacy panel and a credits list that scrolls upward. Awake picks fonts and precomputes layout
 * rects in reference-screen units, converted to device pixels. Start then finds the scene's button
 * objects by name and rescales them. Update reacts to taps and sets the scroll speed, and OnGUI
 * draws the labels and credits. The credits position combines m_CreditsScrollY, advanced by
 * Update, with a layout cursor rebuilt on every draw. The roll's total height is measured on the
 * first draw and then used to wrap the scroll.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Menus;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.About
{
	public class AboutMenu : Menu
	{
		[Inject]
		private AppStatusManager appStatusManager;

		public Font m_NonLatinFont;
		public Font m_LatinFont;

		public TextMesh m_Title;
		public TextMesh m_Content;

		public GameObject m_Privacy;
		public GameObject m_Credits;
		public GameObject m_EULA;
		public GameObject m_DBA;
		public GameObject m_VALROVIA;
		
		public GameObject  m_Version;
		
		private Rect m_RPrivacyPolicyTitle;
		private Rect m_RPrivacyPolicy;

		private Rect m_DB2Rect;

		private Rect m_LogoRect;

		private Rect m_CreditEntryRect;

		/// <summary>
		/// Reference-screen units per second that the credits move up while nothing is pressed.
		/// </summary>
		private float m_ScrollSpeed = 50f;

		private float m_CatSpacing = 100f;

		private float m_FirstNameSpacing = 60f;

		private float m_NameSpacing = 40f;

		private float m_CreditsPosX;

		private float m_CreditsStartPosY = 300f;

		private float m_CreditsWidth;

		/// <summary>
		/// Scroll offset added to every credit line; it falls over time and jumps back to half the
		/// screen height once the whole roll has passed.
		/// </summary>
		private float m_CreditsScrollY;

		private float m_CurScrollSpeed;

		/// <summary>
		/// Total roll height; stays 0 until the first DrawScrollingCredits call measures it, and
		/// until then the scroll never wraps.
		/// </summary>
		private float m_CreditsPosMax;

		/// <summary>
		/// Layout cursor, reset to m_CreditsStartPosY and advanced line by line on each draw.
		/// </summary>
		private float m_CreditsCurPosY;

		private bool m_DisplayCredits;

		private Color m_CreditsLabelOnColor = new Color(0.5137255f, 0.29803923f, 0.2901961f);

		private Color m_CreditsLabelOffColor = new Color(0.5137255f, 0.29803923f, 0.2f);

		private Color m_CreditsBtOnColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		private Color m_CreditsBtOffColor = new Color(0.5f, 0.5f, 0.5f, 0.2f);

		private Texture2D m_TexDB2Logo;

		private Texture2D m_TexVALROVIALogo;

		public Font m_DefaultFont;

		/// <summary>
		/// Returns the named object, or null if none is found, after rescaling its GUITexture inset
		/// to the screen with the aspect ratio kept.
		/// </summary>
		private GameObject FindObject( string name ) {
			var obj = GameObject.Find(name);
			if ( obj != null ) {
				obj.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(obj.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset);
			}
			return obj;
		}

		public override void Awake()
		{
			FontUtility.SetSystemFont(appStatusManager.GetCurrentLanguage(), m_LatinFont, m_NonLatinFont, new[] { m_Title, m_Content });

			CreateBackButton("Intro");
			// The credits column is half the reference width. For a reference width of 1024, it is
			// 512 wide and starts at 512 divided by the screen reference ratio.
			m_CreditsWidth = GUIUtility.IpadScreen.x / 2f;
			m_CreditsPosX = (GUIUtility.IpadScreen.x - m_CreditsWidth) / GUIUtility.GetScreenRefRatio();
			// Both logos must be loaded here, because their pixel sizes set the logo rects below.
			m_TexDB2Logo = (Resources.Load("Images/MenuAbout/db2") as Texture2D);
			m_TexVALROVIALogo = (Resources.Load("Images/MenuAbout/valrovia") as Texture2D);
			m_CreditsStartPosY = GUIUtility.IpadScreen.y / 2f;
			// The title box starts one third across and 24% down and is two thirds wide; the next
			// line cuts its height to 0.5 × 0.2, which is 10% of the screen height.
			m_RPrivacyPolicyTitle = new Rect(GUIUtility.IpadScreen.x * 0.333f, GUIUtility.IpadScreen.y * 0.24f, GUIUtility.IpadScreen.x * 0.666f, GUIUtility.IpadScreen.y * 0.5f);
			m_RPrivacyPolicyTitle.height *= 0.2f;
			m_RPrivacyPolicyTitle = GUIUtility.AdaptToScreenRect(m_RPrivacyPolicyTitle);
			m_RPrivacyPolicy = new Rect(GUIUtility.IpadScreen.x * 0.333f, 0f, GUIUtility.IpadScreen.x * 0.666f, GUIUtility.IpadScreen.y * 0.5f);
			m_RPrivacyPolicy.y = m_RPrivacyPolicyTitle.y + 10f;
			m_RPrivacyPolicy = GUIUtility.AdaptToScreenRect(m_RPrivacyPolicy);
			// Centres the logo in the credits column: x = column left + half column width − half
			// texture width; y is set on each draw.
			m_DB2Rect = new Rect(m_CreditsPosX + m_CreditsWidth / 2f - (float)m_TexDB2Logo.width / 2f, 0f, m_TexDB2Logo.width, m_TexDB2Logo.height);
			m_DB2Rect = GUIUtility.AdaptToScreenRectKeepRatio(m_DB2Rect);
			// One full-width, 100-unit-tall row that every credit label reuses, with only y
			// changed per line.
			m_CreditEntryRect = new Rect(m_CreditsPosX, 0f, m_CreditsWidth, 100f);
			m_CreditEntryRect = GUIUtility.AdaptToScreenRectKeepRatio(m_CreditEntryRect);
			m_LogoRect = new Rect(m_CreditsPosX + m_CreditsWidth / 2f - (float)m_TexVALROVIALogo.width / 2f, 0f, m_TexVALROVIALogo.width, m_TexVALROVIALogo.height);
			m_LogoRect = GUIUtility.AdaptToScreenRectKeepRatio(m_LogoRect);
		}

		private void Start()
		{
			FindAndAdaptToScreenRect("Background");
			m_Privacy = FindObject("Privacy");
			m_Credits = FindObject("Credits");
			m_EULA = FindObject("EULA");
			m_DBA = FindObject("DBA");
			m_VALROVIA = FindObject("VALROVIA");
			m_Version = FindObject("Version");
		}

		private void UpdateCredits()
		{
			// Example: with a measured height of 2000 at 50 units/s, the offset reaches −2000
			// after 40 s and resets to half the screen height, so the roll re-enters from the
			// bottom.
			m_CreditsScrollY -= m_CurScrollSpeed * Time.deltaTime;
			if (m_CreditsPosMax != 0f && m_CreditsScrollY <= (0f - m_CreditsPosMax))
			{
				m_CreditsScrollY = GUIUtility.IpadScreen.y / 2f;
			}
		}

		public void Update()
		{
			// Input is handled only on frames where the base menu's InternalUpdate returns false.
			if (!InternalUpdate())
			{
				// Holding a press anywhere on screen pauses the credits; releasing resumes them.
				if (MouseFinger.TestButton(new Rect(0f, 0f, Screen.width, Screen.height)))
				{
					m_CurScrollSpeed = 0f;
				}
				else
				{
					m_CurScrollSpeed = m_ScrollSpeed;
				}
				if (m_DisplayCredits)
				{
					UpdateCredits();
				}
				// The privacy button reacts only while credits are hidden, matching OnGUI, which
				// draws its label only then.
				if (!m_DisplayCredits && MouseFinger.TestButtonDown(m_Privacy.GetComponent<TalreLin.LegacyGUIElements.GUITexture>()))
				{
					PlayClickButtonSound();
					IntroMenu.OpenUrl("http://studio.example/privacy", "TalreLin", true);
				}
				if (MouseFinger.TestButtonDown(m_Credits.GetComponent<TalreLin.LegacyGUIElements.GUITexture>()))
				{
					PlayClickButtonSound();
					m_DisplayCredits = !m_DisplayCredits;
				}
				if (MouseFinger.TestButtonDown(m_EULA.GetComponent<TalreLin.LegacyGUIElements.GUITexture>()))
				{
					PlayClickButtonSound();
					IntroMenu.OpenUrl("http://studio.example/eula", "TalreLin", true);
				}
				if (MouseFinger.TestButtonDown(m_DBA.GetComponent<TalreLin.LegacyGUIElements.GUITexture>()))
				{
					PlayClickButtonSound();
					IntroMenu.OpenUrl("http://www.app.example/", "TalreLin", true);
				}
				if (MouseFinger.TestButtonDown(m_VALROVIA.GetComponent<TalreLin.LegacyGUIElements.GUITexture>()))
				{
					PlayClickButtonSound();
					IntroMenu.OpenUrl("http://www.studio.example/", "TalreLin", true);
				}
			}
		}

		/// <summary>
		/// Draws the localized text centred over the button's current screen rect with the title
		/// font, shifted by the offset after converting it to screen units; a zero offset skips
		/// that conversion.
		/// </summary>
		public void DrawButtonText(GameObject _Button, string _txt, Vector2 _Offset, float _AngleRotation = 0f, bool _Localized = true)
		{
			Rect left = _Button.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().GetScreenRect();
			if (_Offset != Vector2.zero)
			{
				_Offset = GUIUtility.AdaptToScreen(_Offset);
				left.x += _Offset.x;
				left.y += _Offset.y;
			}
			ActionFirstPage.DrawButtonText(left, _txt, _AngleRotation, ActionFirstPage.TextAlignment.Centered, 0f, _Localized, 3, false, FontManager.Type.Title);
		}

		private void DrawCreditsButton()
		{
			// Saves GUI.color and restores it afterwards; the label colour and the button tint
			// both show whether credits are on.
			Color color = GUI.color;
			GUI.color = (m_DisplayCredits ? m_CreditsLabelOnColor : m_CreditsLabelOffColor);
			m_Credits.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().color = (m_DisplayCredits ? m_CreditsBtOnColor : m_CreditsBtOffColor);
			DrawButtonText(m_Credits, "About.Credits", Vector2.zero, -2f);
			GUI.color = color;
		}

		protected override void OnGUI()
		{
			// Nothing is drawn while the scene is leaving; the skin reference is saved here and
			// put back before ButtonManager draws.
			base.OnGUI();
			if (!base.isLeavingScene)
			{
				GUISkin skin = GUI.skin;
				GUI.skin.font = FontManager.GetFontTitle(2).font;
				if (m_DisplayCredits)
				{
					DrawScrollingCredits();
				}
				else
				{
					DrawPrivacyPolicy();
				}
				DrawButtonText(m_DBA, "About.dbacom", Vector2.zero, -2f);
				DrawButtonText(m_VALROVIA, "About.wwtkcom", Vector2.zero, 2f);
				DrawCreditsButton();
				if (!m_DisplayCredits)
				{
					DrawButtonText(m_Privacy, "About.Privacy", Vector2.zero);
				}
				DrawButtonText(m_EULA, "About.EULA", Vector2.zero, 2f);

				GUI.skin = skin;

				ButtonManager.Instance.OnGUI();
			}
		}

		private void DrawPrivacyPolicy()
		{
			// The privacy panel is drawn by rendering the popup camera manually during the GUI
			// pass.
			popupCamera.Render();
			Color color = GUI.color;
			GUI.color = Color.white;
			GUI.color = color;
		}

		private float ComputeScrollPosY()
		{
			// Converts cursor plus scroll to screen pixels. For example, cursor 384 and scroll
			// −100 give 284, which becomes 426 px with a factor of 1.5.
			return (m_CreditsCurPosY + m_CreditsScrollY) * GUIUtility.AdaptScreenHeightFactor();
		}

		private void DrawScrollingCredits()
		{
			// The layout is rebuilt from the top on every call, so each line's y follows the
			// current scroll offset.
			m_CreditsCurPosY = m_CreditsStartPosY;
			GUISkin skin = GUI.skin;
			TextAnchor alignment = GUI.skin.label.alignment;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			m_DB2Rect.y = ComputeScrollPosY();
			GUI.DrawTexture(m_DB2Rect, m_TexDB2Logo);
			// Moves past the logo's height plus a 30-unit gap before the version line.
			m_CreditsCurPosY += (float)m_TexDB2Logo.height + 30f;
			GUI.skin.font = m_DefaultFont;
			m_CreditEntryRect.y = ComputeScrollPosY();
			GUI.Label(m_CreditEntryRect, "version: " + appStatusManager.GetFullDisplayVersionNumber());
			m_CreditsCurPosY += 30f;
			m_CreditEntryRect.y = ComputeScrollPosY();
			GUI.Label(m_CreditEntryRect, "created by");
			m_CreditsCurPosY += m_CatSpacing;
			m_LogoRect.y = ComputeScrollPosY();
			GUI.DrawTexture(m_LogoRect, m_TexVALROVIALogo);
			GUI.skin.font = FontManager.GetFontTitle(2).font;
			m_CreditsCurPosY += 50f;
			DrawCreditsCategory("Programming");
			DrawCreditsName("Owen Blake", true);
			DrawCreditsName("Ivan Reed");
			DrawCreditsName("Noah Grant");
			DrawCreditsName("Liam Stone");
			DrawCreditsCategory("Game & Level Design");
			DrawCreditsName("Marc Dupuis", true);
			DrawCreditsName("Hugo Perrin");
			DrawCreditsCategory("Graphic Design");
			DrawCreditsName("Victor Lemaire", true);
			DrawCreditsName("Denis Moreau");
			DrawCreditsName("Lucie Moreau");
			DrawCreditsCategory("Music/Sound Design");
			DrawCreditsName("Pablo Ortega", true);
			DrawCreditsCategory("Special Thanks");
			DrawCreditsName("Julie Martin", true);
			DrawCreditsName("Theo");
			DrawCreditsName("Louis");
			DrawCreditsName("Oscar");
			DrawCreditsName("Diego Ramos (trailer)");
			DrawCreditsName("Mira");
			DrawCreditsName("Remi");
			DrawCreditsName("Nora");
			DrawCreditsName("Bruno");
			DrawCreditsName("Carla");
			DrawCreditsName("Omar");
			DrawCreditsName("Leila");
			GUI.skin.label.alignment = alignment;
			GUI.skin = skin;
			// Measured only once: the final cursor plus a 50-unit margin becomes the wrap height
			// used by UpdateCredits.
			if (m_CreditsPosMax == 0f)
			{
				m_CreditsPosMax = m_CreditsCurPosY + 50f;
			}
		}

		/// <summary>
		/// Each category first advances the cursor by m_CatSpacing (100 units), then draws its
		/// heading in the larger tutorial font.
		/// </summary>
		private void DrawCreditsCategory(string _Name)
		{
			GUI.skin.font = FontManager.GetFontTuto(3).font;
			m_CreditsCurPosY += m_CatSpacing;
			m_CreditEntryRect.y = ComputeScrollPosY();
			GUI.Label(m_CreditEntryRect, _Name);
		}

		/// <summary>
		/// The first name under a category sits 60 units below it and later names 40 apart; for a
		/// category at y, names land at y+60, y+100 and so on.
		/// </summary>
		private void DrawCreditsName(string _Name, bool _IsFirstName = false)
		{
			GUI.skin.font = FontManager.GetFontTuto(2).font;
			m_CreditsCurPosY += (_IsFirstName ? m_FirstNameSpacing : m_NameSpacing);
			m_CreditEntryRect.y = ComputeScrollPosY();
			GUI.Label(m_CreditEntryRect, _Name);
		}
	}
}
