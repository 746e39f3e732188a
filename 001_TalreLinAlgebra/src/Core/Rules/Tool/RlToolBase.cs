/*
 * Base for toolbar tools. Each tool has four rule lists grouped by gesture (click, long click,
 * double click and drag), on and off button textures, and a screen rect. EnableAll and DisableAll
 * set the availability flag and every listed rule's active flag together. ComputeAvailability
 * marks the tool available when any listed rule reports active. Some concrete tools override the
 * start, draw and update hooks, which do little here.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolBase
	{
		protected Texture2D	m_TexOn;
		protected Texture2D	m_TexOff;
		public Rect			m_Where;
		public bool			m_IsCurrentTool = false;

		public virtual void Start ()
		{
            // Starting a tool hides the deck by default; RlToolNormal overrides Start to show it
            // instead.
            LevelController.instance.m_DeckIsVisible = false;
		}

		public virtual void GUIDrawButton(Rect _where, bool _IsOn)
		{
			if (_IsOn)
			    GUI.DrawTexture (GUIUtility.AdaptToScreenRect(_where, false), m_TexOn);
			else
			    GUI.DrawTexture (GUIUtility.AdaptToScreenRect(_where, false), m_TexOff);
		}

		public virtual void GUIDraw ()
		{
		}

		public virtual bool IsTurnInDeckActive ()
		{
			return (false);
		}

		public virtual void UpdateWaiting ()
		{
		}

		public virtual void Update ()
		{
		}

		public List<RlRuleBase>	GetAllRules ()
		{
			// Joins the four gesture lists; m_LRules is not part of the result.
			return (CollectionsUtility.AddLists (	m_LRuleClic,
								m_LRuleLongClic,
								m_LRuleDoubleClic,
								m_LRuleDrag));
		}

		public bool m_IsAvalaible = true;
		
		public List<RlRuleBase> m_LRuleClic		= new List<RlRuleBase> ();
		public List<RlRuleBase> m_LRuleLongClic	= new List<RlRuleBase> ();
		public List<RlRuleBase> m_LRuleDoubleClic	= new List<RlRuleBase> ();
		public List<RlRuleBase> m_LRuleDrag		= new List<RlRuleBase> ();

		public List<RlRuleBase>	m_LRules		= new List<RlRuleBase> ();

		private void DisableAll_LL (List<RlRuleBase> _LRule)
		{
		    for (int i = 0; i < _LRule.Count; i++)
			_LRule[i].m_IsActive = false;
		}
		
		private void EnableAll_LL (List<RlRuleBase> _LRule)
		{
		    for (int i = 0; i < _LRule.Count; i++)
			_LRule[i].m_IsActive = true;
		}
		
		public virtual void DisableAll ()
		{
		    m_IsAvalaible = false;
		    DisableAll_LL (m_LRuleClic);
		    DisableAll_LL (m_LRuleDoubleClic);
		    DisableAll_LL (m_LRuleLongClic);
		    DisableAll_LL (m_LRuleDrag);
		}
		
		public virtual void EnableAll ()
		{
		    m_IsAvalaible = true;
		    EnableAll_LL (m_LRuleClic);
		    EnableAll_LL (m_LRuleDoubleClic);
		    EnableAll_LL (m_LRuleLongClic);
		    EnableAll_LL (m_LRuleDrag);
		}

		private void ComputeAvailability_LL (List<RlRuleBase> _LRule)
		{
		    // Can only switch availability on, at the first active rule, so the caller has to
		    // reset it to false first, as ComputeAvailability does.
		    for (int i = 0; i < _LRule.Count; i++)
			if (_LRule[i].IsActive ())
			{
			    m_IsAvalaible = true;
			    return;
			}
		    return;
		}
		
		public virtual void ComputeAvailability ()
		{
		    // Starts as unavailable; one active rule in any list turns it on, and a tool with
		    // empty lists stays unavailable.
		    m_IsAvalaible = false;
		    ComputeAvailability_LL (m_LRuleClic);
		    ComputeAvailability_LL (m_LRuleDoubleClic);
		    ComputeAvailability_LL (m_LRuleLongClic);
		    ComputeAvailability_LL (m_LRuleDrag);
		}
	}
}
