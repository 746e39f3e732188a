/*
 * Runs several actions side by side. StartAction starts all children added so far, and each
 * DoAction or OnGUI call ticks every child not yet finished, marking a child finished the first
 * time it returns false. The action stays alive while any child is unfinished; with no children it
 * ends at once.
 */
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionParallel : ActionBase
	{
		public override void StartAction()
		{
			for (int i = 0; i < this.NbAction; i++)
			{
				this.AAction[i].StartAction();
			}
		}

		public void AddAction(ActionBase AB)
		{
			this.AAction.Add(AB);
			this.FinishedAction.Add(false);
			this.NbAction++;
		}

		public override bool DoAction()
		{
			for (int i = 0; i < this.NbAction; i++)
			{
				if (!this.FinishedAction[i] && !this.AAction[i].DoAction())
				{
					this.FinishedAction[i] = true;
					this.NbFinishedAction++;
				}
			}
			return this.NbFinishedAction < this.NbAction;
		}

		public override bool OnGUI()
		{
			for (int i = 0; i < this.NbAction; i++)
			{
				if (!this.FinishedAction[i] && !this.AAction[i].OnGUI())
				{
					this.FinishedAction[i] = true;
					this.NbFinishedAction++;
				}
			}
			return this.NbFinishedAction < this.NbAction;
		}

		private List<ActionBase> AAction = new List<ActionBase>(16);

		private List<bool> FinishedAction = new List<bool>(16);

		private int NbAction;

		/// <summary>
		/// Never reset, so the finished flags and this count persist across StartAction calls.
		/// </summary>
		private int NbFinishedAction;
	}
}
