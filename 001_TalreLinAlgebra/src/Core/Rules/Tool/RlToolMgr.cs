/*
 * Runs the toolbar: the list of tools with the normal tool first, the current tool and the bar
 * rect, reached through the static m_Inst that the constructor sets. A click within a 1.5x zoom of
 * an available tool's rect switches to that tool by type name, unless the bar is hidden or a
 * non-auto rule is pending. ComputeAvailability updates each tool's availability, lays the buttons
 * out again, goes back to the normal tool and hides the bar when at most one tool is available.
 * Drawing and frame updates go to the current tool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Rules;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolMgr
	{
		public static RlToolMgr		m_Inst;

		public RlToolBase		m_CurrentTool;
		public List<RlToolBase>	m_LTool = new List<RlToolBase> ();
		public RlToolNormal		m_ToolNormal;
		private	int				m_ToolButtonWidth = 80;

		public Rect				m_RToolBar;
		public bool				m_ShowToolBar = true;


		public RlToolMgr ()
		{
			m_Inst = this;
			m_ToolNormal  = new RlToolNormal ();
			m_LTool.Add (m_ToolNormal);
			m_LTool.Add (new RlToolCreateCard ());
			m_CurrentTool = m_ToolNormal;
			ComputeToolsPosition ();
		}

		public	bool		ReceiveClic (MouseController.Evt _Evt)
		{
			Rect		maZone;

			if (!m_ShowToolBar)
				return (false);
			if (RlRuleMgr.m_Inst.m_NonAutoRule != null)
				return (false);
			for (int i = 0; i < m_LTool.Count; i++)
			{
				if (m_LTool[i].m_IsAvalaible == false)
					continue;
			    maZone = GeometryUtility.ZoomRect (m_LTool[i].m_Where, 1.5f);
			    if (maZone.Contains (_Evt.m_Pos))
			    {
					// Only the first tool hit is checked; hitting the current tool's button
					// changes nothing and returns false.
					if (m_LTool[i] != m_CurrentTool)
					{
						SetTool (m_LTool[i].GetType().Name);
						return (true);
					}
					return (false);
			    }
			}
		    return (false);
		}

		/// <summary>
		/// Matches tools by runtime class name, so with two tools of one class the first is used.
		/// An unknown name is logged and the current tool stays.
		/// </summary>
		public void		SetTool (string _ToolName)
		{
			int			index = -1;

			for (int i = 0; i < m_LTool.Count; i++)
			    if (m_LTool[i].GetType().Name == _ToolName)
			    {
				index = i;
				break ;
			    }
			if (index == -1)
			{
				Debug.Log ("Tool : " + _ToolName + " does not exist!!");
				return ;
			    }
			// The old tool's flag is cleared before the new tool starts, and the new tool's flag
			// is set after its Start.
			m_CurrentTool.m_IsCurrentTool = false;
			m_CurrentTool = m_LTool[index];
			m_CurrentTool.Start ();
			m_CurrentTool.m_IsCurrentTool = true;
		}

		public	void		GUIDraw ()
		{
			if (!m_ShowToolBar)
				return ;
			for (int i = 0; i < m_LTool.Count; i++)
			{
				if (m_LTool[i].m_IsAvalaible)
				    m_LTool[i].GUIDrawButton (m_LTool[i].m_Where, m_LTool[i] == m_CurrentTool);
			}
			m_CurrentTool.GUIDraw ();
		}

		public void		ComputeToolsPosition ()
		{
		    Rect	r;
		    int		nbrTools;
		    
			r = new Rect ();

			// The bar width leaves out one tool: 3 available tools give 2 times 80, so 160.
			nbrTools = CountAvalaibleTools () - 1;
			m_RToolBar.width = nbrTools * m_ToolButtonWidth;
			m_RToolBar.height = m_ToolButtonWidth;
			m_RToolBar.x = 10;
			// Puts the bar two button heights (160) above IpadScreen.y.
			m_RToolBar.y = GUIUtility.IpadScreen.y - 2.0f * m_RToolBar.height;
			r.x = m_RToolBar.x;
			r.y = m_RToolBar.y;
			r.width = r.height = m_ToolButtonWidth;
			// The loop starts at 1, so the normal tool's rect is never set here. Available tools
			// are placed left to right, 80 apart, and unavailable tools keep their old rect.
			for (int i = 1; i < m_LTool.Count; i++)
			{
				if (m_LTool[i].m_IsAvalaible)
				{
				    m_LTool[i].m_Where = r;
				    r.x += m_ToolButtonWidth;
				}
			}
		}

		public List<Rect>	GetLToolRect ()
		{
		    List<Rect> l = new List<Rect> ();
		    if (!m_ShowToolBar)
			return (l);
		    for (int i = 0; i < m_LTool.Count; i++)
			if (m_LTool[i].m_IsAvalaible)
			{
			    l.Add (m_LTool[i].m_Where);
			}
		    return (l);
		}

		public bool			ClicIsInsideATool (MouseController.Evt _Evt)
		{
			if (!m_ShowToolBar)
				return (false);
			if (RlRuleMgr.m_Inst.m_NonAutoRule != null)
				return (false);
			for (int i = 0; i < m_LTool.Count; i++)
			{
			    // Unlike ReceiveClic, this tests the rect without the 1.5 zoom.
			    if (m_LTool[i].m_IsAvalaible && m_LTool[i].m_Where.Contains (_Evt.m_Pos))
				return (true);
			}
		    return (false);
		}

		public int			CountAvalaibleTools ()
		{
			int		res;
		
			res = 0;
			for (int i = 0; i < m_LTool.Count; i++)
				if (m_LTool[i].m_IsAvalaible)
					res++;
			return (res);
		}

		public bool	IsTurnInDeckActive ()
		{
			return (m_CurrentTool.IsTurnInDeckActive ());
		}

		public void	UpdateWaiting ()
		{
			m_CurrentTool.UpdateWaiting ();
		}

		public void	Update ()
		{
			m_CurrentTool.Update ();
		}

		public	void		DisableAll ()
		{
			foreach (RlToolBase tool in m_LTool)
			    tool.DisableAll ();
		}

		public void		ComputeAvailability ()
		{
		    // With forced activation every tool becomes available, whatever the state of its
		    // rules.
		    if (!RlRuleBase.m_ForceActivation)
		    {
			    foreach (RlToolBase tool in m_LTool)
					tool.ComputeAvailability ();
		    }
		    else
		    {
			    foreach (RlToolBase tool in m_LTool)
					tool.m_IsAvalaible = true;
		    }
		    ComputeToolsPosition ();
		    // Switches straight to the normal tool without SetTool, so neither Start nor the
		    // m_IsCurrentTool flags run or change.
		    m_CurrentTool = m_ToolNormal;
			// The bar shows only when more than one tool is available, such as the normal tool
			// plus card creation.
			m_ShowToolBar = CountAvalaibleTools() > 1;
		}

		public RlToolBase	GetTool (string _toolName)
		{
			for (int i = 0; i < m_LTool.Count; i++)
			    if (m_LTool[i].GetType().Name == _toolName)
				return m_LTool[i];
			return null;
		}
	}
}
