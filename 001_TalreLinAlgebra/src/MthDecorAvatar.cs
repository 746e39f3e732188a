/*
 * Shows an animated avatar and a timed dialog line. Each State maps to a StateDisplay, a list of
 * texture frames with a total duration and a follow-up state. The constructor loads four states
 * from Resources. Start must run before FixedUpdate, because FixedUpdate uses m_CurStateDisplay at
 * once. FixedUpdate advances the current display and, when it reports done, calls GoToState with
 * its next state; it also expires the dialog text. OnGUI draws the text bubble and, if
 * m_ShowAvatar is set, the current frame.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using TalreLin.Algebra.Localization;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

public class MthDecorAvatar
{
	/// <summary>
	/// This holds the first avatar constructed. GetInstance creates one lazily if none exists.
	/// </summary>
	private static MthDecorAvatar m_Instance;

	public MthDecorAvatar.State m_CurState;

	private MthDecorAvatar.State m_PrevState;

	private MthDecorAvatar.StateDisplay m_CurStateDisplay;

	private Dictionary<State, StateDisplay> m_DStateDisplay = new Dictionary<State, StateDisplay>();

	public float m_TextDisplayDuration;

	public string m_CurrentText = "";

	public Color m_TextColor = Color.white;

	public int m_FontSize = 3;

	private Texture2D m_TexBgDialog;

	private float m_TextDisplayStartTime;

	private float m_DialogPosX;

	private float m_BgDialogBorder = 1f;

	/// <summary>
	/// The default dialog y is 200 units above the bottom of the reference screen, used when
	/// SetText gets -1.
	/// </summary>
	private float m_DefaultDialogYOffset = GUIUtility.IpadScreen.y - 200f;

	private Rect m_RectAvatar;

	private Rect m_RectDialog;

	private Vector2 m_AvatarDisplayOffsetPos = Vector2.zero;

	private Vector2 m_Kill0CardPosOffset = new Vector2(122f, 126f);

	private string m_TexAvatarPath = "Images/AvatarDream/";

	public bool m_ShowAvatar = true;

	/// <summary>
	/// Only the first construction registers as the instance, but every construction loads its own
	/// textures.
	/// </summary>
	public MthDecorAvatar()
	{
		if (MthDecorAvatar.m_Instance == null)
		{
			MthDecorAvatar.m_Instance = this;
		}
		// Idle never times out; its 2 one-second frames run out after 2 seconds, FixedUpdate
		// reports done, and GoToState(Idle) restarts it at frame 1.
		this.LoadStateDisplay(MthDecorAvatar.State.Idle, float.PositiveInfinity, 1f, 2, true, MthDecorAvatar.State.Idle);
		// Kill0 shows one frame and returns to Idle after 0.5 seconds; XminX and DeckToAdd last 1
		// second each.
		this.LoadStateDisplay(MthDecorAvatar.State.Kill0, 0.5f, 1f, 1, false, MthDecorAvatar.State.Idle);
		this.LoadStateDisplay(MthDecorAvatar.State.XminX, 1f, 1f, 1, false, MthDecorAvatar.State.Idle);
		this.LoadStateDisplay(MthDecorAvatar.State.DeckToAdd, 1f, 1f, 1, false, MthDecorAvatar.State.Idle);
		this.m_TexBgDialog = (Resources.Load("Images/Fx/Dialog_Bg") as Texture2D);
	}

	public static MthDecorAvatar GetInstance()
	{
		if (MthDecorAvatar.m_Instance == null)
		{
			MthDecorAvatar.m_Instance = new MthDecorAvatar();
		}
		return MthDecorAvatar.m_Instance;
	}

	public void Start()
	{
		this.m_CurState = MthDecorAvatar.State.Idle;
		this.m_CurStateDisplay = this.m_DStateDisplay[this.m_CurState];
		this.m_CurStateDisplay.Start(Time.fixedTime);
	}

	/// <summary>
	/// The resource name is the path plus "avatar_", the state name and, only for several frames, a
	/// one-based index: "avatar_Idle1", "avatar_Idle2", but "avatar_Kill0". A zero frame count
	/// becomes 1, and registering a state twice makes Dictionary.Add throw.
	/// </summary>
	private MthDecorAvatar.StateDisplay LoadStateDisplay(MthDecorAvatar.State _state, float _duration = float.PositiveInfinity, float _frameDuration = 1f, int _nbFrames = 1, bool _isLooped = false, MthDecorAvatar.State _nextState = MthDecorAvatar.State.Idle)
	{
		if (_nbFrames == 0)
		{
			_nbFrames = 1;
		}
		MthDecorAvatar.StateDisplay stateDisplay = new MthDecorAvatar.StateDisplay(_state);
		stateDisplay.m_NextState = _nextState;
		stateDisplay.m_TotalDuration = _duration;
		string text = "";
		for (int i = 1; i < _nbFrames + 1; i++)
		{
			if (_nbFrames > 1)
			{
				text = i.ToString();
			}
			MthDecorAvatar.AnimFrame item = new MthDecorAvatar.AnimFrame(Resources.Load(this.m_TexAvatarPath + "avatar_" + _state.ToString() + text) as Texture2D, _frameDuration);
			stateDisplay.m_LAnimTex.Add(item);
		}
		this.m_DStateDisplay.Add(_state, stateDisplay);
		return stateDisplay;
	}

	public void FixedUpdate()
	{
		if (this.m_CurStateDisplay.FixedUpdate())
		{
			this.GoToState(this.m_CurStateDisplay.m_NextState);
		}
		this.UpdateTextDisplay();
	}

	private void UpdateTextDisplay()
	{
		// An empty string means no dialog; the text is cleared once its duration has strictly
		// passed.
		if (this.m_CurrentText != "" && Time.fixedTime > this.m_TextDisplayStartTime + this.m_TextDisplayDuration)
		{
			this.m_CurrentText = "";
		}
	}

	public void GoToState(MthDecorAvatar.State _wantedState)
	{
		if (this.m_DStateDisplay.ContainsKey(_wantedState))
		{
			this.m_PrevState = this.m_CurState;
			// Leaving Kill0 drops the card-relative position, so the avatar returns to its default
			// corner.
			if (this.m_PrevState == MthDecorAvatar.State.Kill0 && _wantedState != MthDecorAvatar.State.Kill0)
			{
				this.ResetPos();
			}
			this.m_CurState = _wantedState;
			this.m_CurStateDisplay = this.m_DStateDisplay[this.m_CurState];
			this.m_CurStateDisplay.Start(Time.fixedTime);
		}
		else
		{
			// An unknown state is only logged; the current state keeps running.
			Debug.LogWarning("State " + _wantedState.ToString() + " doesn't exist in MthDecorAvatar");
		}
	}

	public void SetText(string _localizedText, float _duration, float _xOffset = 0f, float _yOffset = -1f, int _fontSize = 3, bool _isCentered = true, float _border = 1f)
	{
		this.SetText(_localizedText, _duration, Color.white, _xOffset, _yOffset, _fontSize, _isCentered, _border);
	}

	public void SetText(string _localizedText, float _duration, Color _color, float _xOffset = 0f, float _yOffset = -1f, int _fontSize = 3, bool _isCentered = true, float _border = 1f)
	{
		this.m_TextDisplayStartTime = Time.fixedTime;
		this.m_CurrentText = _localizedText;
		this.m_TextDisplayDuration = _duration;
		this.m_TextColor = _color;
		this.m_BgDialogBorder = _border;
		// -1 is a sentinel for the default height, so an explicit y of -1 cannot be requested.
		_yOffset = ((_yOffset == -1f) ? this.m_DefaultDialogYOffset : _yOffset);
		// The font size is capped at 3, so larger requests are reduced.
		this.m_FontSize = Mathf.Min(_fontSize, 3);
		// If centred, x starts at half the reference width plus the offset. After adaptation it is
		// stored in screen pixels; OnGUI later centres the measured text on it.
		this.m_DialogPosX = (_isCentered ? (GUIUtility.IpadScreen.x / 2f) : 0f);
		this.m_DialogPosX += _xOffset;
		float dialogPosY = _yOffset;
		this.m_RectDialog = new Rect(this.m_DialogPosX, dialogPosY, 200f, 100f);
		this.m_RectDialog = GUIUtility.AdaptToScreenRect(this.m_RectDialog, false);
		this.m_DialogPosX = this.m_RectDialog.x;
	}

	public void SetPosOnCard(Card _card)
	{
		// The avatar's top-left is placed at the card's m_WG2 centre minus (122, 126).
		this.m_AvatarDisplayOffsetPos = _card.m_WG2.center - this.m_Kill0CardPosOffset;
	}

	public void ResetPos()
	{
		this.m_AvatarDisplayOffsetPos = Vector2.zero;
	}

	public void HideText()
	{
		// Setting a zero duration makes the next UpdateTextDisplay clear the text once fixed time
		// advances.
		this.m_TextDisplayStartTime = Time.fixedTime;
		this.m_TextDisplayDuration = 0f;
	}

	private Texture2D GetCurStateTex()
	{
		if (this.m_CurStateDisplay != null)
		{
			return this.m_CurStateDisplay.GetCurTex();
		}
		return null;
	}

	public void OnGUI()
	{
		if (this.m_CurrentText != "")
		{
			// m_CurrentText is a key passed to TextManager; the localized result is measured, and
			// the dialog rect is sized to it and centred on m_DialogPosX.
			Vector2 size = FontManager.GetFont(FontManager.Type.Title, this.m_FontSize).label.CalcSize(new GUIContent(TextManager.Instance.Get(this.m_CurrentText, new object[0])));
			this.m_RectDialog.x = this.m_DialogPosX - size.x / 2f;
			this.m_RectDialog.width = size.x;
			this.m_RectDialog.height = size.y;
			Color color = GUI.color;
			// The bubble grows by the border on every side; a border of 1 around 100x20 text gives
			// 102x22.
			Rect position = new Rect(this.m_RectDialog.x - this.m_BgDialogBorder, this.m_RectDialog.y - this.m_BgDialogBorder, this.m_RectDialog.width + this.m_BgDialogBorder * 2f, this.m_RectDialog.height + this.m_BgDialogBorder * 2f);
			GUI.DrawTexture(position, this.m_TexBgDialog);
			GUI.color = this.m_TextColor;
			FontManager.GUILabelCenteredInRect(position, this.m_CurrentText, FontManager.Type.Title, this.m_FontSize, true);
			GUI.color = color;
		}
		if (this.m_ShowAvatar)
		{
			Texture2D curStateTex = this.GetCurStateTex();
			int width = curStateTex.width;
			int height = curStateTex.height;
			// A non-zero offset places the avatar at that position; zero means the bottom-left of
			// the reference screen. Both are in reference units, then adapted.
			if (this.m_AvatarDisplayOffsetPos != Vector2.zero)
			{
				this.m_RectAvatar = new Rect(this.m_AvatarDisplayOffsetPos.x, this.m_AvatarDisplayOffsetPos.y, (float)width, (float)height);
			}
			else
			{
				this.m_RectAvatar = new Rect(0f, GUIUtility.IpadScreen.y - (float)height, (float)width, (float)height);
			}
			GUI.DrawTexture(GUIUtility.AdaptToScreenRect(this.m_RectAvatar, false), curStateTex);
		}
	}

	/// <summary>
	/// Plays one state's frames in order through a list enumerator, timed by Time.fixedTime.
	/// </summary>
	private class StateDisplay
	{
		public List<MthDecorAvatar.AnimFrame> m_LAnimTex = new List<MthDecorAvatar.AnimFrame>();

		public float m_TotalDuration = 1f;

		public MthDecorAvatar.State m_State;

		public MthDecorAvatar.State m_NextState;

		public bool m_IsLooped;

		private float m_StartTime;

		private float m_CurFrameStartTime;

		private List<MthDecorAvatar.AnimFrame>.Enumerator m_EnumAnimFrame;

		public StateDisplay(MthDecorAvatar.State _state)
		{
			this.m_State = _state;
		}

		/// <summary>
		/// _startTime governs the total duration, while frame timing starts from the current fixed
		/// time. MoveNext places the enumerator on the first frame.
		/// </summary>
		public void Start(float _startTime)
		{
			this.m_StartTime = _startTime;
			this.m_CurFrameStartTime = Time.fixedTime;
			this.m_EnumAnimFrame = this.m_LAnimTex.GetEnumerator();
			this.m_EnumAnimFrame.MoveNext();
		}

		/// <summary>
		/// This returns true when the total duration has passed or the last frame expires without
		/// looping. Kill0 (0.5-second total, 1-second frame) ends on its total after 0.5 seconds.
		/// </summary>
		public bool FixedUpdate()
		{
			if (Time.fixedTime > this.m_StartTime + this.m_TotalDuration)
			{
				return true;
			}
			MthDecorAvatar.AnimFrame current = this.m_EnumAnimFrame.Current;
			if (Time.fixedTime > this.m_CurFrameStartTime + current.m_Duration)
			{
				if (this.m_EnumAnimFrame.MoveNext())
				{
					this.m_CurFrameStartTime = Time.fixedTime;
				}
				else if (this.m_IsLooped)
				{
					// The enumerator restarts at the first frame.
					this.m_EnumAnimFrame = this.m_LAnimTex.GetEnumerator();
					this.m_EnumAnimFrame.MoveNext();
					return false;
				}
				else
				{
					return true;
				}
			}
			return false;
		}

		public Texture2D GetCurTex()
		{
			return this.m_EnumAnimFrame.Current.m_Texture;
		}
	}

	public enum State
	{
		Idle,
		Kill0,
		XminX,
		DeckToAdd
	}

	/// <summary>
	/// Pairs a texture with the seconds it stays on screen before the next frame.
	/// </summary>
	private class AnimFrame
	{
		public Texture2D m_Texture;

		public float m_Duration;

		public AnimFrame(Texture2D _tex, float _duration)
		{
			this.m_Texture = _tex;
			this.m_Duration = _duration;
		}
	}
}
