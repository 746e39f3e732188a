/*
 * Runs actions one after another. Only the current child is ticked, and when it returns false from
 * DoAction or OnGUI, the next one is started in that same call. After the last child ends, all
 * children are dropped, so a series plays once unless it is refilled.
 */
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionSerie : ActionBase
	{
		public void AddAction(ActionBase AB)
		{
			this.AAction.Add(AB);
			this.NbAction++;
		}

		public override void StartAction()
		{
			if (this.NbAction > 0)
			{
				this.CurrentAction = 0;
				this.AAction[0].StartAction();
			}
		}

		public override bool OnGUI()
		{
			if (this.CurrentAction == -1)
			{
				return false;
			}
			if (!this.AAction[this.CurrentAction].OnGUI())
			{
				this.CurrentAction++;
				if (this.CurrentAction >= this.NbAction)
				{
					this.RemoveAllAction();
					return false;
				}
				this.AAction[this.CurrentAction].StartAction();
				return true;
			}
			return true;
		}

		public void RemoveAllAction()
		{
			this.AAction.Clear();
			this.NbAction = 0;
			this.CurrentAction = -1;
		}

		public void RemoveLastAction()
		{
			if (this.NbAction > 0)
			{
				this.NbAction--;
				this.AAction.RemoveAt(this.NbAction);
			}
			// Removing the current slot or a later one leaves no valid current child, so the
			// series stops.
			if (this.CurrentAction >= this.NbAction)
			{
				this.CurrentAction = -1;
			}
		}

		public override bool DoAction()
		{
			if (this.CurrentAction == -1)
			{
				return false;
			}
			if (!this.AAction[this.CurrentAction].DoAction())
			{
				this.CurrentAction++;
				if (this.CurrentAction >= this.NbAction)
				{
					this.RemoveAllAction();
					return false;
				}
				this.AAction[this.CurrentAction].StartAction();
				return true;
			}
			return true;
		}

		public int GetNbAction()
		{
			return this.AAction.Count;
		}

		public int GetCurrentAction()
		{
			return this.CurrentAction;
		}

		private List<ActionBase> AAction = new List<ActionBase>(16);

		private int NbAction;

		/// <summary>
		/// -1 means not started, finished or emptied; DoAction and OnGUI then return false.
		/// </summary>
		private int CurrentAction = -1;
	}
}
