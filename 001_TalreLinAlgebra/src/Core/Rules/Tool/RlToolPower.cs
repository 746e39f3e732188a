/*
 * Tool that only loads its power button textures; its constructor adds no rules to any gesture
 * list.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolPower : RlToolBase
	{
		
		public RlRuleDeckToAdd	  m_RulePower;

		public RlToolPower ()
		{
			m_TexOn  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolPowerOn");
			m_TexOff  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolPowerOff");
		}
	}
}
