/*
 * Card-creation tool. Its create rule answers click, drag and double click, and an anti-create
 * rule also answers double click. Starting the tool also starts the create rule and plays a sound,
 * and drawing is passed to that rule. The button is drawn at a fixed 92 by 107 size, scaled by 0.8
 * and set to the toolbar's y, and the drawn rect is kept in the public static m_TexRect.
 */
using UnityEngine;
using TalreLin.Algebra.Audio;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolCreateCard : RlToolBase
	{
		public RlRuleCreateCard	  m_RuleCreateCard = new RlRuleCreateCard ();
		public RlRuleAntiCreateCard m_RuleAntiCreateCard = new RlRuleAntiCreateCard ();

		public RlToolCreateCard ()
		{
			m_TexOn  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolCreateCardOn");
			m_TexOff  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolCreateCardOff");
			m_LRuleClic.Add (m_RuleCreateCard);
			m_LRuleDrag.Add (m_RuleCreateCard);
			m_LRuleDoubleClic.Add (m_RuleCreateCard);
			m_LRuleDoubleClic.Add (m_RuleAntiCreateCard);

			// Each construction sets the static rect again from its current x and y; GUIDrawButton
			// later replaces it with the rect that was drawn.
			m_TexRect.width = 92;
			m_TexRect.height = 107;
			m_TexRect = GeometryUtility.ZoomRect (m_TexRect, 2);
		}
		public override void Start()
		{
			base.Start ();
			m_RuleCreateCard.Start ();
			AudioManager.PlayClip2D("Sons/SndEff_CreateCard_mode_on", 1f);
		}

		public override void GUIDraw()
		{
			m_RuleCreateCard.GUIDraw ();
		}

		public override void DisableAll ()
		{
			base.DisableAll ();
			m_RuleCreateCard.m_IsActive = false;
			m_RuleAntiCreateCard.m_IsActive = false;
		}

		public override void ComputeAvailability ()
		{
			base.ComputeAvailability ();
			// The tool is also available when either of its two rule fields reports active.
			if (m_RuleCreateCard.IsActive () || m_RuleAntiCreateCard.IsActive ()) {
				m_IsAvalaible = true;
			}
		}

		public	static	Rect		m_TexRect;

		public override void GUIDrawButton(Rect _where, bool _IsOn)
		{
			float	deltaH = 0;

			// Moves y up by half the gap to a 107 height before the 0.8 zoom: an 80-high slot
			// gives deltaH 27 and a 13.5 shift. The step after the zoom sets y to the toolbar's y.
			deltaH = Mathf.Abs (_where.height - 107);
			_where.width = 92;
			_where.height = 107;
			_where.y -= deltaH / 2;
			_where = GeometryUtility.ZoomRect (_where, 0.8f);
			_where.y = RlToolMgr.m_Inst.m_RToolBar.y;
			m_TexRect = _where;
			
			if (_IsOn)
			    GUI.DrawTexture (GUIUtility.AdaptToScreenRect(_where, false), m_TexOn);
			else
			    GUI.DrawTexture (GUIUtility.AdaptToScreenRect(_where, false), m_TexOff);
		}
	}
}
