using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	/// <summary>
	/// Repeats the whole series m_NbLoop times, counting one pass each time the base series reports
	/// finished.
	/// </summary>
	public class ActionLoop : ActionSerie
	{
		public ActionLoop(int _NbLoop)
		{
			this.m_NbLoop = _NbLoop;
		}

		/// <summary>
		/// Keeps its own list of the children, since the base series drops them at the end of
		/// each pass.
		/// </summary>
		public new void AddAction(ActionBase AB)
		{
			this.m_LLoopAction.Add(AB);
			base.AddAction(AB);
		}

		public override void StartAction()
		{
			base.StartAction();
			this.m_CurrentLoop = 0;
		}

		public override bool OnGUI()
		{
			if (!base.OnGUI())
			{
				return this.EndPass();
			}
			return true;
		}

		public override bool DoAction()
		{
			if (!base.DoAction())
			{
				return this.EndPass();
			}
			return true;
		}

		/// <summary>
		/// Counts the pass that ended and, while loops remain, restarts the series: the base series
		/// dropped its children when the pass ended, so they are put back first.
		/// </summary>
		private bool EndPass()
		{
			this.m_CurrentLoop++;
			// Exact equality is tested, so an m_NbLoop of zero or less never ends the loop.
			bool more = this.m_CurrentLoop != this.m_NbLoop;
			if (more)
			{
				foreach (ActionBase ab in this.m_LLoopAction)
				{
					base.AddAction(ab);
				}
				base.StartAction();
			}
			return more;
		}

		public int m_CurrentLoop;

		public int m_NbLoop = 1;

		private readonly List<ActionBase> m_LLoopAction = new List<ActionBase>();
	}
}
