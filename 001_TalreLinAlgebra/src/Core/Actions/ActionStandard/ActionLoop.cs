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

		public override void StartAction()
		{
			base.StartAction();
			this.m_CurrentLoop = 0;
		}

		public override bool OnGUI()
		{
			if (!base.OnGUI())
			{
				this.m_CurrentLoop++;
				// Exact equality is tested, so an m_NbLoop of zero or less never ends the loop.
				return this.m_CurrentLoop != this.m_NbLoop;
			}
			return true;
		}

		public override bool DoAction()
		{
			if (!base.DoAction())
			{
				this.m_CurrentLoop++;
				return this.m_CurrentLoop != this.m_NbLoop;
			}
			return true;
		}

		public int m_CurrentLoop;

		public int m_NbLoop = 1;
	}
}
