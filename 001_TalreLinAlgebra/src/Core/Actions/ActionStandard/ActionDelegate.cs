/*
 * Runs caller-supplied callbacks as an action. StartAction fires the start event and arms
 * m_DoAction, and each DoAction tick stores the bool returned by DoActionEvent. The tick after
 * that event returns false, or the tick after the first one if nothing is subscribed, fires the
 * end event and finishes.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionDelegate : ActionBase
	{
		public event ActionDelegate.BoolDelegate DoActionEvent;

		public event ActionDelegate.VoidDelegate StartActionEvent;

		public event ActionDelegate.VoidDelegate EndActionEvent;

		public override void StartAction()
		{
			if (this.StartActionEvent != null)
			{
				this.StartActionEvent();
			}
			this.m_DoAction = true;
		}

		public override bool DoAction()
		{
			// Without a prior StartAction, m_DoAction is false and the first tick ends the action.
			if (!this.m_DoAction)
			{
				this.EndAction();
				return false;
			}
			if (this.DoActionEvent != null)
			{
				this.m_DoAction = this.DoActionEvent();
			}
			else
			{
				this.m_DoAction = false;
			}
			return true;
		}

		public override void EndAction()
		{
			if (this.EndActionEvent != null)
			{
				this.EndActionEvent();
			}
		}

		public bool m_DoAction;

		public delegate bool BoolDelegate();

		public delegate void VoidDelegate();
	}
}
