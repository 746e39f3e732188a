/*
 * Builds the first page's buttons and background from scene objects found by name, and draws text
 * onto button rects. The constructor scales each button's pixel inset to the screen and records
 * screen rects for the quit and web buttons. It also hides buttons that the context or the game
 * does not allow, then loads the side's background before sizing it, because the sizing reads the
 * texture's dimensions. ChangeSide can run again later to swap the background and refresh the side
 * buttons. The static DrawButtonText overloads place localized text on or under a button rect,
 * dropping one font size when the text is too large.
 */
using TalreLin.Algebra.App;
using static TalreLin.Algebra.App.ProfileContext;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using System;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionFirstPage
	{
		/// <summary>
		/// Background object; its texture depends on the side, and its inset is sized from that
		/// texture.
		/// </summary>
		private readonly GameObject TheFond;
		public GameObject quitButton;
		public GameObject hallOfFameButton;
		public GameObject editorButton;
		public GameObject sideButton;
		public GameObject webButton;

		public Rect quitButtonRect;
		public Rect webButtonRect;

		/// <summary>
		/// Created on first use and shared by every call that forces middle-center alignment.
		/// </summary>
		private static GUIStyle middleCenterStyle;

		/// <summary>
		/// Layer index is looked up by name once; OnGUI skips cameras on any other layer.
		/// </summary>
		private readonly int foregroundLayer;

		/// <summary>
		/// Raised from UpdateSideButtons; the raise inside the constructor reaches no subscriber,
		/// since none can exist yet.
		/// </summary>
		public event Action onUpdateSideButtons;

		public ActionFirstPage()
        {
			foregroundLayer = LayerMask.NameToLayer("ForGround");
			TheFond = GameObject.Find("Fond");

			quitButton = GameObject.Find("ButQuit");
			quitButton.GetComponent<GUITexture>().enabled = CanShowQuit();
			quitButton.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(quitButton.GetComponent<GUITexture>().pixelInset);
			// Taken after the inset is adapted, so the rect reflects the on-screen size.
			quitButtonRect = GUIUtility.ExpandRectAtBottom(quitButton.GetComponent<GUITexture>().GetScreenRect());

			editorButton = GameObject.Find("ButEditor");
			editorButton.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(editorButton.GetComponent<GUITexture>().pixelInset);

			webButton = GameObject.Find("ButWeb");
			Rect webRct = webButton.GetComponent<GUITexture>().pixelInset;
			webRct = GUIUtility.AdaptToScreenRectKeepRatio(webRct);
			webButton.GetComponent<GUITexture>().pixelInset = webRct;
			webButtonRect = GUIUtility.ExpandRectAtBottom(webButton.GetComponent<GUITexture>().GetScreenRect());

			// The web button's rect is still recorded above even when the button is hidden here.
			if (!AppContextService.CanShowParentArea()) {
				webButton.GetComponent<GUITexture>().enabled = false;
				webButton.SetActive(false);
			}

			hallOfFameButton = GameObject.Find("ButHallOfFame");
			// Only this lookup is null-checked; the other buttons must exist in the scene or the
			// constructor throws.
			if (hallOfFameButton != null) {
				hallOfFameButton.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(hallOfFameButton.GetComponent<GUITexture>().pixelInset);
			}

			// In the Dream game the editor button is hidden and the background texture already in
			// the scene is kept; otherwise the side's texture is loaded.
			if (PrefMgr.m_Game == PrefMgr.Game.Dream) {
				editorButton.SetActive(false);
			} else {
				ChangeSide();
			}

			// Must follow ChangeSide, because it reads the texture's width and height.
			ResizeBackgroundToActualScreen();
		}

		public void ChangeSide()
		{
			// Side A loads "fondA"; any other state loads "fondB".
			string letter = Menus.Intro.IntroMenu.IsSideA() ? "A" : "B";
			TheFond.GetComponent<GUITexture>().texture = Resources.Load("Images/IntroDB2/fond" + letter) as Texture;
			UpdateSideButtons();
		}

		private void UpdateSideButtons()
		{
			editorButton.SetActive(Menus.Intro.IntroMenu.IsSideB() && IsFeaturedEditor());
			onUpdateSideButtons?.Invoke();
		}

		private bool IsFeaturedEditor()
		{
			return false;
		}

		private static bool TextFitsInRectangle(Vector2 _TextSize, Rect _Rect)
		{
			// True when the text is too large: at least half the rect's width or at least five
			// sixths of its height. Example: a 200x60 rect flags text 100 wide or 50 high.
			return _TextSize.x >= _Rect.width * (1.0f / 2.0f) || _TextSize.y >= _Rect.height * (5.0f / 6.0f);
		}

		private static Vector2 PrepareSkinForSize(int fontSize, string _LocalizedText, FontManager.Type _FontChoice = FontManager.Type.Title)
		{
			// Sets the shared skin font as a side effect, so the label drawn afterwards uses the
			// font that was measured.
			GUI.skin.font = FontManager.GetFont(_FontChoice, fontSize).font;
			return GUI.skin.label.CalcSize(new GUIContent(_LocalizedText));
		}

		public static void DrawButtonText(GameObject _Button, string _txt, TextAlignment _Align = TextAlignment.Centered, float _YOffset = 0, bool _IsLocalizedText = true, int _FontSize = 3, bool _ForceFontSize = false)
		{
			// Inactive buttons draw nothing; active ones go to the overload below with no
			// rotation.
			if (!_Button.activeSelf) {
				return;
			}
			DrawButtonText(_Button.GetComponent<GUITexture>().GetScreenRect(), _txt, 0, _Align, _YOffset, _IsLocalizedText, _FontSize, _ForceFontSize);
		}

		public static void DrawButtonText(Rect ROption, string _txt, float _RotAngle, TextAlignment _Align = TextAlignment.Centered, float _YOffset = 0, bool _IsLocalizedText = true, int _FontSize = 3, bool _ForceFontSize = false, FontManager.Type _FontChoice = FontManager.Type.Title, bool _ForceMiddleCenterAlignement = false)
		{
			// _txt is treated as a localization key unless _IsLocalizedText is false.
			string text = _IsLocalizedText ? Localization.TextManager.Instance.Get(_txt) : _txt;
			Vector2 stringSize = PrepareSkinForSize(_FontSize, text, _FontChoice);

			// Drops one font size, once, and measures again with the Title font rather than
			// _FontChoice; the smaller size is not checked again.
			if (!_ForceFontSize && TextFitsInRectangle(stringSize, ROption)) {
				stringSize = PrepareSkinForSize(_FontSize - 1, text, FontManager.Type.Title);
			}

			Rect newrect;
			switch (_Align) {
				case TextAlignment.Centered:
					// Screen rects count y from the bottom and GUI counts from the top, so y is
					// flipped. Example: screen height 768, rect y 100 and height 80, text height
					// 20 gives top 768 - (100 + 40 + 10) = 618, centering the label on the rect's
					// middle at 628.
					newrect = new Rect(ROption.x + ROption.width / 2 - stringSize.x / 2, Screen.height - (ROption.y + ROption.height * (1.0f / 2.0f) + (stringSize.y / 2)) + _YOffset, stringSize.x, stringSize.y);
					break;
				case TextAlignment.Below:
					// The label's top sits at the rect's lower edge in GUI coordinates, so the
					// text appears under the button.
					newrect = new Rect(ROption.x + ROption.width / 2 - stringSize.x / 2, Screen.height - ROption.y + _YOffset, stringSize.x, stringSize.y);
					break;
				default:
					throw new Exception("Invalid state: " + _Align.ToString());
			}

			Vector2 pivotPoint = new Vector2(newrect.x, newrect.y);
			// Rotation pivots on the label's top-left corner and is undone after drawing, so later
			// GUI calls are not rotated.
			UnityEngine.GUIUtility.RotateAroundPivot(_RotAngle, pivotPoint);

			if (_ForceMiddleCenterAlignement) {
				if (middleCenterStyle == null) {
					middleCenterStyle = new GUIStyle {
						alignment = TextAnchor.MiddleCenter
					};
                }
				// The custom style carries its own color, so it is copied from GUI.color on each
				// call.
				middleCenterStyle.normal.textColor = GUI.color;
				GUI.Label(newrect, text, middleCenterStyle);
			} else {
				GUI.Label(newrect, text);
			}

			UnityEngine.GUIUtility.RotateAroundPivot(-_RotAngle, pivotPoint);
		}

		private void ResizeBackgroundToActualScreen()
		{
			var guiTexture = TheFond.GetComponent<GUITexture>();
			var aspectRatio = (float)guiTexture.texture.width / guiTexture.texture.height;
			var backgroundWidth = aspectRatio * Screen.height;
			// Height fills the screen and width keeps the texture's aspect, with the inset
			// centered on the object's position. Example: a 2048x1536 texture on a 768-high screen
			// gives width 1024 and inset (-512, -384, 1024, 768).
			guiTexture.pixelInset = new Rect(-backgroundWidth / 2f, Screen.height / 2f - Screen.height, backgroundWidth, Screen.height);
		}

		public void OnGUI()
		{
			if (Menus.Intro.IntroMenu.DisableGUI)
				return;

			// Skips drawing when a camera is current and is not on the foreground layer.
			if (Camera.current != null && Camera.current.gameObject.layer != foregroundLayer)
				return;

			// The skin is restored at the end so the font change does not carry over.
			GUISkin oldSkin = GUI.skin;

			GUI.skin.font = FontManager.GetFontTitle(3).font;

			if (PrefMgr.m_Game == PrefMgr.Game.Dream)
				GUI.color = Color.black;
			GUI.color = new Color(0.223529f, 0.125490f, 0.078431f);

			GUI.skin = oldSkin;
		}

		private bool CanShowQuit()
		{
			if (!AppContextService.CanShowQuitButton()) {
				return false;
			}

			var platform = Application.platform;
			// Besides the context's permission, the button shows only on Android, the macOS and
			// Windows players, and in the editor.
			return platform == RuntimePlatform.Android
				|| platform == RuntimePlatform.OSXPlayer
				|| platform == RuntimePlatform.WindowsPlayer
				|| Application.isEditor;
		}

		/// <summary>
		/// DrawButtonText throws for any value outside these two.
		/// </summary>
		public enum TextAlignment
		{
			Centered,
			Below
		}
	}
}
