/*
 * Shows a piece of text on the GUI for m_HowLong seconds, optionally moving and fading it between
 * keyframes and revealing it letter by letter. The constructors fill m_LPosTarget through Create,
 * and DoAction interpolates position and alpha from those keyframes each tick. OnGUI draws the
 * text with the current values, either centred in a rect or as a rotated label. Both DoAction and
 * OnGUI end once the time has run out.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionShowText : ActionBase
	{
		public ActionShowText(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, string _Text, float _HowLong)
		{
			// Color.clear means the text has no colour of its own, so OnGUI keeps the current GUI
			// colour.
			this.Create(_Pos, _SkinType, _SkinSize, _Text, _HowLong, Color.clear);
		}

		public ActionShowText(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, string _Text, float _HowLong, Color _TextColor, bool _LetterByLetter = true)
		{
			this.Create(_Pos, _SkinType, _SkinSize, _Text, _HowLong, _TextColor);
			this.m_LetterByLetter = _LetterByLetter;
		}

		public ActionShowText(Vector2 _StartPos, Vector2 _EndPos, FontManager.Type _SkinType, int _SkinSize, string _Text, float _HowLong)
		{
			this.Create(_StartPos, _SkinType, _SkinSize, _Text, _HowLong, Color.clear);
			PosTarget posTarget = new PosTarget(_EndPos, _HowLong, 1f);
			// Replaces the end keyframe, so the text glides from the start position to the end
			// position over the whole duration.
			this.m_LPosTarget[1] = posTarget;
		}

		public ActionShowText(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, float _StartAlpha, float _EndAlpha, string _Text, float _HowLong)
		{
			this.Create(_Pos, _SkinType, _SkinSize, _Text, _HowLong, Color.clear);
			// Only the two keyframe alphas differ, so the text fades at a fixed position.
			this.m_LPosTarget[0].m_Alpha = _StartAlpha;
			this.m_Alpha = _StartAlpha;
			this.m_LPosTarget[1].m_Alpha = _EndAlpha;
		}

		public ActionShowText(Rect _Rect, FontManager.Type _SkinType, int _SkinSize, string _Text, float _HowLong, Color _TextColor, bool _LetterByLetter = true)
		{
			Vector2 pos = new Vector2(_Rect.x, _Rect.y);
			this.m_Width = _Rect.width;
			this.m_Height = _Rect.height;
			this.Create(pos, _SkinType, _SkinSize, _Text, _HowLong, _TextColor);
			this.m_LetterByLetter = _LetterByLetter;
			// Centred text skips ComputePos in DoAction, so it stays at the rect's origin at full
			// alpha.
			this.m_CenterInRect = true;
		}

		private void Create(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, string _Text, float _HowLong, Color _TextColor)
		{
			this.m_Pos = _Pos;
			this.m_SkinSize = _SkinSize;
			this.m_SkinType = _SkinType;
			this.m_Alpha = 1f;
			this.m_Text = _Text;
			this.m_HowLong = _HowLong;
			this.m_TextColor = _TextColor;
			this.m_LPosTarget.Clear();
			// Two keyframes at times 0 and m_HowLong, both at the given position with alpha 1, so
			// by default the text stands still.
			PosTarget item = new PosTarget(_Pos, 0f, 1f);
			this.m_LPosTarget.Add(item);
			item = new PosTarget(_Pos, _HowLong, 1f);
			this.m_LPosTarget.Add(item);
		}

		public void SetStartingPos(Vector2 _P)
		{
			PosTarget posTarget = new PosTarget(_P, 0f, 1f);
			this.m_LPosTarget[0] = posTarget;
			this.m_Pos = _P;
		}

		public void ComputeInter(ref int _iSeg, ref float _InterT, float _T)
		{
			float num = _T - this.m_StartTime;
			_iSeg = 0;
			// Picks the last inner keyframe already passed; with only two keyframes the loop runs
			// zero times and the segment stays 0.
			for (int i = 1; i < this.m_LPosTarget.Count - 1; i++)
			{
				if (this.m_LPosTarget[i].m_Time < num)
				{
					_iSeg = i;
				}
			}
			// Fraction through the segment: with keyframes at 0 and 2 s and 0.5 s elapsed, this
			// gives 0.25 before MathUtility.AsPercent.
			_InterT = (num - this.m_LPosTarget[_iSeg].m_Time) / (this.m_LPosTarget[_iSeg + 1].m_Time - this.m_LPosTarget[_iSeg].m_Time);
			_InterT = MathUtility.AsPercent(_InterT);
		}

		public void ComputePos(float _T)
		{
			int iSeg = 0;
			float interT = 0f;
			this.ComputeInter(ref iSeg, ref interT, _T);
			// Linear blend of the segment's ends: at 0.25 the position is 0.75 of the first point
			// plus 0.25 of the second, and alpha follows the same way.
			this.m_Pos = this.m_LPosTarget[iSeg].m_P * (1f - interT) + this.m_LPosTarget[iSeg + 1].m_P * interT;
			this.m_Alpha = this.m_LPosTarget[iSeg].m_Alpha * (1f - interT) + this.m_LPosTarget[iSeg + 1].m_Alpha * interT;
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.time;
			if (this.m_LetterByLetter)
			{
				AudioManager.PlayClip2D(Resources.Load("Sons/tutorial_scribble") as AudioClip, 1f);
			}
		}

		public override bool DoAction()
		{
			if (Time.time - this.m_StartTime >= this.m_HowLong)
			{
				return false;
			}
			if (!this.m_CenterInRect)
			{
				this.ComputePos(Time.time);
			}
			return true;
		}

		public override bool OnGUI()
		{
			if (Time.time - this.m_StartTime >= this.m_HowLong)
			{
				return false;
			}
			Rect position = default(Rect);
			position.x = this.m_Pos.x;
			position.y = this.m_Pos.y;
			position.width = this.m_Width;
			position.height = this.m_Height;
			if (!this.m_DisplayLeftToRight)
			{
				// Right-to-left text gets a fixed width of 350.
				position.width = 350f;
			}
			Color color = GUI.color;
			Color color2 = GUI.color;
			if (this.m_TextColor != Color.clear)
			{
				color2 = this.m_TextColor;
			}
			GUISkin skin = GUI.skin;
			// Alpha from the keyframes overrides the chosen colour's own alpha.
			color2.a = this.m_Alpha;
			GUI.color = color2;
			if (this.m_CenterInRect)
			{
				FontManager.GUILabelCenteredInRect(TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(position, false), this.m_Text, this.m_SkinType, this.m_SkinSize, this.m_UseTextMgr);
			}
			else
			{
				GUI.skin.font = FontManager.GetFont(this.m_SkinType, this.m_SkinSize).font;
				string text;
				if (this.m_UseTextMgr)
				{
					// With m_UseTextMgr set, m_Text is a key looked up in TextManager rather than
					// the text that is shown.
					text = TextManager.Instance.Get(this.m_Text, new object[0]);
				}
				else
				{
					text = this.m_Text;
				}
				int num = 0;
				if (this.m_LetterByLetter)
				{
					// At 30 letters per second, 0.5 s in gives 15 letters; once the count reaches
					// the text length, the whole text shows.
					num = (int)(this.m_NbLetterPerSec * (Time.time - this.m_StartTime));
					if (num >= 0 && num < text.Length)
					{
						if (this.m_DisplayLeftToRight)
						{
							text = text.Substring(0, num);
						}
						else
						{
							// Shows the last num + 1 characters, aligned right, so the text
							// appears from its end.
							text = text.Substring(text.Length - 1 - num, num + 1);
							GUI.skin.customStyles[0].alignment = TextAnchor.MiddleRight;
						}
					}
				}
				Rect position2 = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(position, false);
				Vector2 pivot = new Vector2(position2.x, position2.y);
				// m_TexteAlpha is the rotation angle in degrees about the rect's top-left corner.
				// The rotation is undone after drawing, so later GUI calls are not rotated.
				UnityEngine.GUIUtility.RotateAroundPivot(this.m_TexteAlpha, pivot);
				if (this.m_DisplayLeftToRight)
				{
					GUI.Label(position2, text);
				}
				else
				{
					GUI.Label(position2, text, GUI.skin.customStyles[0]);
				}
				UnityEngine.GUIUtility.RotateAroundPivot(-this.m_TexteAlpha, pivot);
			}
			// Restores the GUI colour and the skin reference taken before drawing.
			GUI.color = color;
			GUI.skin = skin;
			return true;
		}

		public string m_Text;

		public Vector2 m_Pos;

		public FontManager.Type m_SkinType;

		public int m_SkinSize;

		public Color m_TextColor;

		public float m_Alpha;

		public float m_HowLong;

		public float m_StartTime;

		public float m_TexteAlpha;

		public bool m_CenterInRect;

		public List<PosTarget> m_LPosTarget = new List<PosTarget>();

		public bool m_UseTextMgr = true;

		public bool m_LetterByLetter = true;

		public float m_NbLetterPerSec = 30f;

		private float m_Width = 500f;

		private float m_Height = 300f;

		private bool m_DisplayLeftToRight = true;
	}
}
