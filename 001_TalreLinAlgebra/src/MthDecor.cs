/*
 * Drives a level's scenery: it loads the background and optional left and right foreground
 * textures, a corner dragon image with a "chapter-level" label, and animates letterbox "cinema"
 * bars that block input while they are shown. Start runs StartDecor, which runs
 * LoadLevelBackground, and only then reads m_TheFond, so that order is required. The host calls
 * FixedUpdate each fixed step to tick the static crack effect and the bar state machine. It calls
 * OnGUIFront, DrawCine and OnGUIShowLevel to draw, and OnDestroy to free the loaded textures. The
 * static dragon fields are shared by every instance.
 */
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Fx;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Learn;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using TalreLin.LegacyGUIElements;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

public class MthDecor
{
	/// <summary>
	/// Bars cycle Invisible, then Appearing (set by InitCine), then Visible, then Disappearing (set
	/// by CineStartDisappearing), then back to Invisible. Visible lasts until CineStartDisappearing
	/// is called.
	/// </summary>
	public enum CinemaScreenState
	{
		Invisible = 0,
		Appearing = 1,
		Visible = 2,
		Disappearing = 3
	}

	private readonly TalreLin.Algebra.Core.Levels.ChapterManager chapterManager;

	private readonly Logger m_Logger = LogManager.getLogger(typeof(MthDecor), Level.Error);

	private int m_CurrentLevelIdx;

	public MthDecor.CinemaScreenState m_CineState;

	public float m_CineStartTime;

	public float m_CineApparitionLength = 1f;

	/// <summary>
	/// Current bar height in screen pixels, ramped toward m_CineBlackRectHeightFinal, which
	/// InitCine sets to an eighth of the screen height.
	/// </summary>
	public float m_CineBlackRectHeight;

	public float m_CineBlackRectHeightFinal;

	public Rect m_CineRectTop;

	public Rect m_CineRectBottom;

	public Texture2D m_CineTex;

	private GameObject m_TheFond;

	private GameObject m_TheFondFade;

	private Texture2D m_TheTexFrontL;

	private Texture2D m_TheTexFrontR;

	private Rect m_RectTexFrontL;

	private Rect m_RectTexFrontR;

	private string m_BackgroundImage;

	private string m_BackgroundImageOld;

	public Texture2D m_TexBottomDragon;

	public bool m_DrawBottomDragon;

	public Rect m_RDragon;

	private Rect m_RectLabel;

	private GameObject m_GOCrack;

	/// <summary>
	/// Static, so the last instance whose Start found the crack plane sets it for all instances;
	/// every instance's FixedUpdate ticks it.
	/// </summary>
	public static FxCrack m_FxCrack;

	private Texture2D m_BgTex;

	/// <summary>
	/// Static, so they survive across instances; they let LoadCurrentBottomDragon skip reloading
	/// when chapter and level are unchanged. A value of -1 means nothing has been loaded yet.
	/// </summary>
	static private int DragonLastChapter = -1;
	static private int DragonLastIdx = -1;

	public MthDecor(ChapterManager chapterManager)
    {
		this.chapterManager = chapterManager;
    }

	public void Start(int _CurrentLevelIdx)
	{
		StartDecor(_CurrentLevelIdx);
		// The dragon is a 90x90 square placed 100 units in from the bottom-right of the reference
		// screen, after dividing by the screen ratio, then adapted to the real screen.
		this.m_RDragon = GUIUtility.AdaptToScreenRectKeepRatio(new Rect(GUIUtility.IpadScreen.x / GUIUtility.GetScreenRefRatio() - 100f, GUIUtility.IpadScreen.y / GUIUtility.GetScreenRefRatio() - 100f, 90f, 90f));
		// The label is shifted left by a third of the dragon's width and 10 pixels above it.
		this.m_RectLabel = new Rect(this.m_RDragon.x - this.m_RDragon.width / 3f, this.m_RDragon.y - 10f, this.m_RDragon.width, this.m_RDragon.height);
		this.m_GOCrack = GameObject.Find("DataMisc/FxCrackPlane");
		if (this.m_GOCrack != (UnityEngine.Object)null)
		{
			MthDecor.m_FxCrack = (FxCrack)this.m_GOCrack.GetComponent("FxCrack");
			// The crack plane renders the same texture as the background, so m_TheFond must
			// already be set by StartDecor.
			this.m_GOCrack.GetComponent<Renderer>().material.mainTexture = this.m_TheFond.GetComponent<GUITexture>().texture;
		}
		this.m_CineTex = Resources.Load("Images/Fx/white64") as Texture2D;
	}

	public void StartDecor(int _CurrentLevelIdx)
	{
		LoadLevelBackground();
		this.m_CurrentLevelIdx = _CurrentLevelIdx;
		// The dragon is loaded only when the game mode's integer value is 0.
		if ( (int)PrefMgr.m_Game == 0 )
			LoadCurrentBottomDragon(LevelBank.Instance.FindLevelId(_CurrentLevelIdx));
	}

	public UnityEngine.Texture2D GetBackgroundTexture()
	{
		return this.m_TheFond.GetComponent<GUITexture>().texture as UnityEngine.Texture2D;
	}

	public void LoadLevelBackground()
	{
		this.m_TheFond = GameObject.Find("Fond");
		this.m_TheFondFade = GameObject.Find("FondFade");
		// The inset is centred on the GUITexture and covers the whole screen; for example,
		// 1024x768 gives x=-512, y=-384, width 1024, height 768.
		Rect pixelInset = default(Rect);
		pixelInset.x = (float)(-Screen.width / 2);
		pixelInset.y = (float)(-Screen.height / 2);
		pixelInset.width = (float)Screen.width;
		pixelInset.height = (float)Screen.height;
		this.m_TheFond.GetComponent<GUITexture>().pixelInset = pixelInset;
		this.m_TheFondFade.GetComponent<GUITexture>().pixelInset = pixelInset;
		string backgroundImage;
		LevelPrototype prototype = LevelController.instance.levelPrototype;
		// If the level prototype is missing or has no image name, the current chapter's background
		// is used instead.
		if (prototype == null || prototype.m_BackgroundImage == null || prototype.m_BackgroundImage == "")
		{
			backgroundImage = chapterManager.currentChapter.prototype.backgroundImage;
		}
		else
		{
			backgroundImage = prototype.m_BackgroundImage;
		}
		// In the help scene, an already loaded, unchanged background is kept, and the rest of this
		// method, including the foreground rects, is skipped.
		if (LevelController.instance.root is ScPlayHelp && this.m_BgTex != null && this.m_BackgroundImageOld == backgroundImage)
		{
			return;
		}
		this.m_BackgroundImageOld = backgroundImage;
		TextureUtility.LoadFromBytes(ref this.m_BgTex, "Images/fond/" + backgroundImage, TextureUtility.DoUponMissing.JUST_WARN);
		this.m_TheFond.GetComponent<GUITexture>().texture = this.m_BgTex;
		// TrimEnd removes every trailing 'b', so "name2b" becomes "name2"; the Plan1 and Plan2
		// foreground files are looked up under the trimmed name.
		backgroundImage = backgroundImage.TrimEnd(new char[1] { 'b' });
		this.m_BackgroundImage = backgroundImage;
		this.LoadCurrentBackgroundTexture();
		// Foregrounds scale by screen height over reference height; on a screen twice the
		// reference height, a 100x200 texture is drawn at 200x400.
		float scaleScreen = (float)Screen.height / GUIUtility.RefScreen.y;
		if (this.m_TheTexFrontL != (UnityEngine.Object)null)
		{
			this.m_RectTexFrontL = new Rect(0f, 0f, scaleScreen * (float)this.m_TheTexFrontL.width, scaleScreen * (float)this.m_TheTexFrontL.height);
		}
		if (this.m_TheTexFrontR != (UnityEngine.Object)null)
		{
			// The right foreground is anchored to the right edge, with its x set to the screen
			// width minus its scaled width.
			this.m_RectTexFrontR = new Rect((float)Screen.width - scaleScreen * (float)this.m_TheTexFrontR.width, 0f, scaleScreen * (float)this.m_TheTexFrontR.width, scaleScreen * (float)this.m_TheTexFrontR.height);
		}
	}

	public void UpdateCinemaScreen()
	{
		switch (this.m_CineState)
		{
			case CinemaScreenState.Appearing:
				// The height grows linearly. With a final height of 96 and a length of 1 second,
				// 0.5 seconds in it is 48.
				this.m_CineBlackRectHeight = (Time.fixedTime - this.m_CineStartTime) * this.m_CineBlackRectHeightFinal / this.m_CineApparitionLength;
				// Once time passes the end, the state becomes Visible and the height snaps to the
				// exact final value, so any overshoot is dropped.
				if (Time.fixedTime > this.m_CineStartTime + this.m_CineApparitionLength)
				{
					this.m_CineState = CinemaScreenState.Visible;
					this.m_CineBlackRectHeight = this.m_CineBlackRectHeightFinal;
				}
				break;
			case CinemaScreenState.Disappearing:
				// This mirrors the Appearing ramp, shrinking from the final height toward zero
				// over the same length.
				this.m_CineBlackRectHeight = this.m_CineBlackRectHeightFinal - (Time.fixedTime - this.m_CineStartTime) * this.m_CineBlackRectHeightFinal / this.m_CineApparitionLength;
				if (Time.fixedTime > this.m_CineStartTime + this.m_CineApparitionLength)
				{
					this.m_CineState = CinemaScreenState.Invisible;
					this.m_CineBlackRectHeight = 0f;

					ComputeCineRect();

					// When the bars are gone, the avatar (in Dream mode) and the deck are shown
					// again and input is unblocked, reversing what InitCine hid.
					if (PrefMgr.m_Game == PrefMgr.Game.Dream)
					{
						((ScPlayHelp)ScPlayBase.m_CurrentScene).m_MthDecorAvatar.m_ShowAvatar = true;
					}
					LevelController.instance.m_DeckIsVisible = true;
					TalreLin.Algebra.Core.Actions.ActionMisc.ActionBlockInput.ForceUnblockInput();
				}
				break;
			default:
				break;
		}
		ComputeCineRect();

		// Input is forced blocked on every fixed step while the bars are Appearing, Visible or
		// Disappearing.
		if (m_CineState != CinemaScreenState.Invisible)
			TalreLin.Algebra.Core.Actions.ActionMisc.ActionBlockInput.ForceBlockInput();
	}

	/// <summary>
	/// The top bar runs from y=0 and the bottom bar ends at the screen's bottom edge, both full
	/// width and m_CineBlackRectHeight tall; at height 0 both are empty.
	/// </summary>
	public void ComputeCineRect()
	{
		this.m_CineRectTop.x = 0f;
		this.m_CineRectTop.y = 0f;
		this.m_CineRectTop.width = (float)Screen.width;
		this.m_CineRectTop.height = this.m_CineBlackRectHeight;

		this.m_CineRectBottom.x = 0f;
		this.m_CineRectBottom.y = (float)Screen.height - this.m_CineBlackRectHeight;
		this.m_CineRectBottom.width = (float)Screen.width;
		this.m_CineRectBottom.height = this.m_CineBlackRectHeight;
	}

	/// <summary>
	/// This starts the bars from zero height. By default it hides the avatar in Dream mode, and it
	/// always hides the deck until Disappearing finishes.
	/// </summary>
	public void InitCine(bool _HideAvatar = true)
	{
		this.m_CineStartTime = Time.fixedTime;
		this.m_CineState = CinemaScreenState.Appearing;
		this.m_CineBlackRectHeight = 0f;
		this.m_CineBlackRectHeightFinal = (float)Screen.height / 8;
		ComputeCineRect();
		if (PrefMgr.m_Game == PrefMgr.Game.Dream)
		{
			((ScPlayHelp)ScPlayBase.m_CurrentScene).m_MthDecorAvatar.m_ShowAvatar = !_HideAvatar;
		}
		LevelController.instance.m_DeckIsVisible = false;
	}

	/// <summary>
	/// The timer restarts so the Disappearing ramp begins from full height, whatever the current
	/// height is.
	/// </summary>
	public void CineStartDisappearing()
	{
		this.m_CineStartTime = Time.fixedTime;
		this.m_CineState = CinemaScreenState.Disappearing;
	}

	private void LoadCurrentBottomDragon(string _CurrentFileName)
	{
		int _currentChapter = chapterManager.currentChapterId;
		// The level number is taken as one-based for the texture file name.
		int _currentLevelId = LevelBank.GetLevel(_CurrentFileName) + 1;
		this.m_DrawBottomDragon = true;
		m_Logger.Debug("LoadCurrentBottomDragon {0} {1} {2} {3}", new object[]
		{
			_CurrentFileName,
			this.m_TexBottomDragon,
			MthDecor.DragonLastChapter != _currentChapter,
			MthDecor.DragonLastIdx != _currentLevelId
		});
		// The change test is made before the statics are overwritten; a missing texture also
		// forces a load below.
		bool flag = MthDecor.DragonLastChapter != _currentChapter || MthDecor.DragonLastIdx != _currentLevelId;
		MthDecor.DragonLastChapter = _currentChapter;
		MthDecor.DragonLastIdx = _currentLevelId;
		if (flag || this.m_TexBottomDragon == (Texture2D)null)
		{
			LoadCurrentDragonTexture();
		}
	}

	private void LoadCurrentDragonTexture()
	{
		// For example, chapter id 0 and level 3 give "DragonsDemi/L1_03"; the "_0" is literal, so
		// level 12 gives "L1_012".
		TextureUtility.LoadFromBytes(ref this.m_TexBottomDragon, "DragonsDemi/L" + (MthDecor.DragonLastChapter + 1).ToString() + "_0" + MthDecor.DragonLastIdx.ToString(), TextureUtility.DoUponMissing.JUST_WARN);
	}

	private void LoadCurrentBackgroundTexture()
	{
		// Foregrounds are optional: a missing file is ignored, the field stays null, and drawing
		// skips it.
		TextureUtility.LoadFromBytes(ref this.m_TheTexFrontL, "Images/fond/" + this.m_BackgroundImage + "Plan1", TextureUtility.DoUponMissing.IGNORE);
		TextureUtility.LoadFromBytes(ref this.m_TheTexFrontR, "Images/fond/" + this.m_BackgroundImage + "Plan2", TextureUtility.DoUponMissing.IGNORE);
		if (this.m_TheTexFrontL != (Texture2D)null)
		{
			// Clamp keeps the edge pixels from wrapping onto the opposite side when drawn.
			this.m_TheTexFrontL.wrapMode = TextureWrapMode.Clamp;
		}
		if (this.m_TheTexFrontR != (Texture2D)null)
		{
			this.m_TheTexFrontR.wrapMode = TextureWrapMode.Clamp;
		}
	}

	public void FixedUpdate()
	{
		if (m_FxCrack != null)
		{
			m_FxCrack.Update();
		}
		UpdateCinemaScreen();
	}

	public void OnGUI()
	{
	}

	/// <summary>
	/// The right and left foregrounds are drawn first, then the dragon on top, only on side A and
	/// only when its texture loaded.
	/// </summary>
	public void OnGUIFront()
	{
		if (this.m_TheTexFrontR != (UnityEngine.Object)null)
		{
			GUI.DrawTexture(this.m_RectTexFrontR, this.m_TheTexFrontR);
		}
		if (this.m_TheTexFrontL != (UnityEngine.Object)null)
		{
			GUI.DrawTexture(this.m_RectTexFrontL, this.m_TheTexFrontL);
		}
		if (m_DrawBottomDragon && IntroMenu.IsSideA() && this.m_TexBottomDragon != (Texture2D)null)
		{
			GUI.DrawTexture(this.m_RDragon, this.m_TexBottomDragon, ScaleMode.ScaleToFit);
		}
	}

	/// <summary>
	/// The label reads chapter and level one-based; chapter id 0 with index 4 shows "1-5".
	/// </summary>
	public void OnGUIShowLevel()
	{
		GUISkin skin = GUI.skin;
		GUI.skin.font = FontManager.GetFontTuto(2).font;
		int currentChapter = chapterManager.currentChapterId + 1;
		int currentLevel = this.m_CurrentLevelIdx + 1;

		GUI.Label(this.m_RectLabel, string.Format("{0}-{1}", currentChapter.ToString(), currentLevel.ToString()));
		GUI.skin = skin;
	}

	public void DarkenBackground()
	{
		// Half-grey and half-alpha dims the background until its color is set again.
		this.m_TheFond.GetComponent<GUITexture>().color = new Color(  0.5f, 0.5f, 0.5f, 0.5f );
	}

	/// <summary>
	/// This frees every texture this instance loaded and clears the image name; call it when the
	/// decor is torn down.
	/// </summary>
	public void OnDestroy()
	{
		if (this.m_TexBottomDragon != (Texture2D)null)
		{
			TextureUtility.DestroyTex(ref this.m_TexBottomDragon);
		}
		TextureUtility.DestroyTex(ref this.m_BgTex);
		TextureUtility.DestroyTex(ref this.m_TheTexFrontL);
		TextureUtility.DestroyTex(ref this.m_TheTexFrontR);
		this.m_BackgroundImage = null;
	}

	/// <summary>
	/// The white texture is tinted black to draw the bars, and the previous GUI color is restored
	/// afterward.
	/// </summary>
	public void DrawCine()
	{
		if (this.m_CineState != CinemaScreenState.Invisible)
		{
			Color color = GUI.color;
			GUI.color = Color.black;
			GUI.DrawTexture(this.m_CineRectTop, this.m_CineTex);
			GUI.DrawTexture(this.m_CineRectBottom, this.m_CineTex);
			GUI.color = color;
		}
	}
}
