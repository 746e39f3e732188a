/*
 * Tool that only loads its equivalence button textures; its constructor adds no rules to any
 * gesture list.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolEquivalence : RlToolBase
	{
		
		public RlRuleDeckToAdd	  m_RuleEquivalence;

		public RlToolEquivalence ()
		{
			m_TexOn  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolEquivalenceOn");
			m_TexOff  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolEquivalenceOff");
		}
	}
}
