/*
 * Tool that only loads its ninja button textures; its constructor adds no rules to any gesture
 * list.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolNinja : RlToolBase
	{
		
		public RlRuleDeckToAdd	  m_RuleNinja;

		public RlToolNinja ()
		{
			m_TexOn  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolNinjaOn");
			m_TexOff  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolNinjaOff");
		}
	}
}
