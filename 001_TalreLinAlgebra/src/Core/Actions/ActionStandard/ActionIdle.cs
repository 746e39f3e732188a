/*
 * Never finishes, since DoAction returns true on every tick; one shared instance is provided.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionIdle : ActionBase
	{
		public override bool DoAction()
		{
			return true;
		}

		public static ActionIdle actionIdle = new ActionIdle();
	}
}
