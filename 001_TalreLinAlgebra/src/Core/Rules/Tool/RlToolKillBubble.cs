/*
 * Pin tool whose one bubble-killing rule handles both click and double click. The tool is
 * available while that rule is active, and DisableAll deactivates the rule. Start keeps the base
 * behaviour of hiding the deck, and GUIDraw draws nothing.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolKillBubble : RlToolBase
	{
		
		public RlRuleKillBubble2	  m_RuleKillBubble = new RlRuleKillBubble2 ();

		public RlToolKillBubble ()
		{
			m_TexOn  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolPinOn");
			m_TexOff  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolPinOff");
			m_LRuleClic.Add(m_RuleKillBubble);
			m_LRuleDoubleClic.Add(m_RuleKillBubble);
		}

		public override void Start()
		{
			base.Start ();
		}

		public override void GUIDraw()
		{
		}

		public override void DisableAll ()
		{
			base.DisableAll ();
			m_RuleKillBubble.m_IsActive = false;
		}

		public override void ComputeAvailability ()
		{
			base.ComputeAvailability ();
			if (m_RuleKillBubble.IsActive ())
				m_IsAvalaible = true;
		}
	}
}
