/*
 * A modal yes/no prompt drawn with immediate-mode GUI. Start loads the textures, centres a
 * background twice the texture's size on the reference screen, places the no and yes icons near
 * its bottom corners, scales the rects to the screen and clears the answer flags. Update accepts
 * input only from 0.2 s after Start, and OnGUI fades the prompt in over 0.5 s and stops drawing
 * once it is answered. Callers poll m_Answered and must reset it themselves.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Intro
{
	public class ScQuestion
	{
		private Texture2D m_TexFond;

		private Texture2D m_TexNo;

		private Texture2D m_TexYes;

		private Rect m_RFond;

		private Rect m_RText;

		private Rect m_RNo;

		private Rect m_RYes;

		private string m_Text = "";

		private float m_StartTime;

		public bool m_Answered;

		public bool m_AnswerYes;

		public bool m_AnswerNo;

		public void Start(string _Text)
		{
			m_TexFond = (Texture2D)Resources.Load("Images/Fx/post");
			m_TexNo = (Texture2D)Resources.Load("Images/Fx/Cross64");
			m_TexYes = (Texture2D)Resources.Load("Images/Fx/Tick64");
			m_Text = _Text;
			m_RFond.width = m_TexFond.width * 2;
			m_RFond.height = m_TexFond.height * 2;
			m_RFond.x = GUIUtility.IpadScreen.x / 2f - m_RFond.width / 2f;
			m_RFond.y = GUIUtility.IpadScreen.y / 2f - m_RFond.height / 2f;
			m_StartTime = Time.time;
			m_RNo.width = m_TexNo.width;
			m_RNo.height = m_TexNo.height;
			// In reference units, a 400x300 background at (100, 50) with 64x64 icons puts no at
			// (164, 222) and yes at (372, 222).
			m_RNo.x = m_RFond.x + m_RNo.width;
			m_RNo.y = m_RFond.y + m_RFond.height - 2f * m_RNo.height;
			m_RYes.width = m_TexYes.width;
			m_RYes.height = m_TexYes.height;
			m_RYes.x = m_RFond.x + m_RFond.width - 2f * m_RYes.width;
			m_RYes.y = m_RFond.y + m_RFond.height - 2f * m_RYes.height;
			m_RFond = GUIUtility.AdaptToScreenRect(m_RFond, _AdaptForUnit: false);
			m_RText = m_RFond;
			// The text fills the top two thirds of the background, above the icons.
			m_RText.height *= 2f / 3f;
			m_RNo = GUIUtility.AdaptToScreenRect(m_RNo, _AdaptForUnit: false);
			m_RYes = GUIUtility.AdaptToScreenRect(m_RYes, _AdaptForUnit: false);
			m_Answered = false;
			m_AnswerYes = false;
			m_AnswerNo = false;
		}

		public void Update()
		{
			if (!(Time.time < m_StartTime + 0.2f))
			{
				if (MouseFinger.TestButtonUp(m_RNo) || Input.GetKeyDown(KeyCode.Escape))
				{
					// The cross or Escape means no, and the tick or Return means yes; both flags
					// can become true in the same frame.
					m_Answered = (m_AnswerNo = true);
				}
				if (MouseFinger.TestButtonUp(m_RYes) || Input.GetKeyDown(KeyCode.Return))
				{
					m_Answered = (m_AnswerYes = true);
				}
			}
		}

		public void OnGUI()
		{
			if (!m_Answered)
			{
				Color color = GUI.color;
				float num = 1f;
				if (Time.time < m_StartTime + 0.5f)
				{
					// Alpha ramps linearly, so 0.25 s after Start it is 0.5.
					num = (Time.time - m_StartTime) / 0.5f;
				}
				GUI.color = new Color(1f, 1f, 1f, num);
				GUI.DrawTexture(m_RFond, m_TexFond);
				GUI.DrawTexture(m_RNo, m_TexNo);
				GUI.DrawTexture(m_RYes, m_TexYes);
				FontManager.GUILabelCenteredInRect(m_RText, m_Text, FontManager.Type.Title, 3);
				// Restores the previous GUI colour so later drawing is not tinted.
				GUI.color = color;
			}
		}
	}
}
