/*
 * Changes a shared integer when run, either stepping it up or down by one or overwriting it with a
 * set value. DoAction always returns false, so the action finishes in the tick it runs.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionCounter : ActionBase
	{
		/// <summary>
		/// Reference type, so several actions given one Counter all change the same value.
		/// </summary>
		public class Counter
		{
			public int m_Value;
		}

		public ActionCounter(bool _DoIncrease, ActionCounter.Counter _Counter)
		{
			m_DoRelative = true;
			m_DoIncrease = _DoIncrease;
			m_Counter = _Counter;
		}

		public ActionCounter(int _ValueToSet, ActionCounter.Counter _Counter)
		{
			m_DoRelative = false;
			m_ValueToSet = _ValueToSet;
			m_Counter = _Counter;
		}

		public override bool DoAction()
		{
			if (m_DoRelative)
			{
				if (m_DoIncrease)
				{
					this.m_Counter.m_Value++;
				}
				else
				{
					this.m_Counter.m_Value--;
				}
			}
			else
			{
				this.m_Counter.m_Value = this.m_ValueToSet;
			}
			return false;
		}

		public int m_ValueToSet;

		public ActionCounter.Counter m_Counter;

		public bool m_DoRelative = true;

		public bool m_DoIncrease = true;
	}
}
