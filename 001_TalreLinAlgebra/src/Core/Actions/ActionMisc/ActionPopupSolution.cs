/*
 * Shows a modal popup with a message, a validate button and a cancel button, then calls the
 * matching callback. StartAction blocks input, marks the level as running an action, sizes the
 * popup from its background texture and registers both buttons; pressing one sets m_Result to 1 or
 * -1. Each DoAction step blocks input again. Once a result exists, the step ends the action, runs
 * one callback and clears m_DoAction, and the following step ends again and returns false. OnGUI
 * draws in design coordinates adapted to the screen.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionPopupSolution : ActionStandard.ActionBase
	{
		public bool m_DoAction;
		public delegate void DelFunc();
		public event DelFunc m_FuncValide;
		public event DelFunc m_FuncCancel;

		public DBButton m_BtValidation;
		public DBButton m_BtCancel;

		/// <summary>
		/// 0 while waiting, 1 after validate, -1 after cancel; StartAction resets it.
		/// </summary>
		public int m_Result;
		/// <summary>
		/// True once the message rect has been computed, which happens on the first draw.
		/// </summary>
		public bool RecomputeStringSize;

		public Rect m_PopupRect = new Rect(0, 0, 0, 0);
		public Rect m_MessageRect = new Rect(0, 0, 0, 0);

		public string m_Message = "";
		
		/// <summary>
		/// Loaded when the object is built; its pixel size sets the popup's size.
		/// </summary>
		public Texture2D m_FondPopup = (Texture2D)Resources.Load("Images/HUD/popup");
		public Rect m_rctPopup = new Rect(0, 0, 0, 0);

		public ActionPopupSolution(string _message, DelFunc _funcValide=null, DelFunc _funcCancel=null)
		{
			m_FuncValide = _funcValide;
			m_FuncCancel = _funcCancel;
			m_Message = _message;
		}

		public override void StartAction()
		{
			// Releases any earlier block before blocking again.
			ActionBlockInput.ForceUnblockInput();
			ActionBlockInput.ForceBlockInput();

			LevelController.instance.m_State = LevelController.State.ActionRunning;

			m_PopupRect.width = m_FondPopup.width;
			m_PopupRect.height = m_FondPopup.height;

			// Centered on the design screen. Example: a 600x400 texture on a 1024x768 design
			// screen gives (212, 184, 600, 400).
			m_PopupRect = new Rect(GUIUtility.IpadScreen.x / 2 - m_PopupRect.width / 2, GUIUtility.IpadScreen.y / 2 - m_PopupRect.height / 2, m_PopupRect.width, m_PopupRect.height);

			// Button names carry the start time, so popups started at different times register
			// different names. The validation button is square with side width / 3.5, about 171
			// for a 600-wide popup.
			m_BtValidation = new DBButton("BTValidation" + Time.time.ToString(), new Vector2(0, 0), new Vector2(m_PopupRect.width / 3.5f, m_PopupRect.width / 3.5f));
			m_BtCancel = new DBButton("BTCancel" + Time.time.ToString(), new Vector2(0, 0), new Vector2(70, 70));

			m_BtValidation.m_BtPixelInset.x = m_PopupRect.x;
			m_BtValidation.m_BtPixelInset.x += m_PopupRect.width/2;
			// Popup bottom, less half the button height and a fifth of the popup height. Example
			// with the rect above: y = 184 + 400 - 85.7 - 80 = 418.3, and x = 212 + 300 = 512.
			m_BtValidation.m_BtPixelInset.y = m_PopupRect.y + m_PopupRect.height - m_BtValidation.m_Size.y / 2;
			m_BtValidation.m_BtPixelInset.y -= m_PopupRect.height / 5;
			m_BtValidation.m_SelfDraw = false;
			m_BtValidation.InputDown += delegate { m_Result = 1; };

			// Placed from the cancel button's own 70-pixel size: for the example rect, x = 212 +
			// 101.5 = 313.5 and y = 184 + 154 = 338.
			m_BtCancel.m_BtPixelInset.x = m_PopupRect.x + m_BtCancel.m_Size.x * 1.45f;
			m_BtCancel.m_BtPixelInset.y = m_PopupRect.y + m_BtCancel.m_Size.y * 2.2f;
			m_BtCancel.m_SelfDraw = false;
			m_BtCancel.InputDown += delegate { m_Result = -1; };

			ButtonManager.Instance.AddButton(m_BtValidation);
			ButtonManager.Instance.AddButton(m_BtCancel);


			m_DoAction = true;
			m_Result = 0;
		}

		public override bool DoAction()
		{
			if(m_DoAction == false)
			{
				EndAction();
				return false;
			}

			// Input is blocked again on every step while the popup is open.
			ActionBlockInput.ForceBlockInput();
			if(m_Result != 0)
			{
				// Exactly one callback fires, then m_DoAction clears so the next step ends the
				// action. The popup is ended first, because a callback that restarts the level
				// clears the action list and no next step comes to release the input.
				EndAction();
				if(m_Result > 0)
				{
					if(m_FuncValide != null)
					{
						m_FuncValide();
					}
				}
				else
				{
					if(m_FuncCancel != null)
					{
						m_FuncCancel();
					}
				}
				m_DoAction = false;
			}
			return true;
		}

		public override bool OnGUI()
		{
			// Once the flag is cleared, nothing more is drawn; the action ends and reports false.
			if(m_DoAction == false)
			{
				EndAction();
				return false;
			}

			GUISkin oldSkin = GUI.skin;

			GUI.skin.font = FontManager.GetFont(FontManager.Type.Title, 3).font;
			if(!RecomputeStringSize)
			{
				RecomputeStringSize = true;
				// Measured with the Title font set just above, then divided by the width factor so
				// it is in design units like the popup rect, which AdaptToScreenRect scales back
				// when drawing.
				m_MessageRect.width = GUIUtility.MeasureString(m_Message).x;
				m_MessageRect.width /= GUIUtility.AdaptScreenWidthFactor();
				m_MessageRect.height = m_PopupRect.height / 4;
				m_MessageRect.x = m_PopupRect.center.x - m_MessageRect.width/2;
				// Centered across the popup and placed 40 percent of its height down from its top.
				m_MessageRect.y = m_PopupRect.y + m_PopupRect.height/2.5f ;
			}

			GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_PopupRect, false), m_FondPopup);
			// Both buttons have m_SelfDraw off, so they appear only through these calls.
			m_BtValidation.Draw();
			m_BtCancel.Draw();

			Color tempCol = GUI.color;
			GUI.color = Color.black;
			GUI.Label(GUIUtility.AdaptToScreenRect(m_MessageRect, false), m_Message);
			GUI.color = tempCol;

			GUI.skin = oldSkin;

			return true;
		}

		public override void EndAction()
		{
			// Removes both buttons and releases the input block; it runs on the step that takes a
			// result and again when the action finishes.
			ButtonManager.Instance.RemoveButton(m_BtValidation);
			ButtonManager.Instance.RemoveButton(m_BtCancel);
			ActionBlockInput.ForceUnblockInput();
		}
	}



}
