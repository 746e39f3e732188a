/*
 * Shows a tap hint with an arrow. On each DoAction it counts cards on the left side of the
 * equation line that match a zero-valued template; once none remain, it shows a follow-up message
 * and stops checking.
 */
using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoKill0 : MthTutoTextArrow
	{
		CardElementNumber m_CardZero;
		bool m_ZeroKilled;

		public MthTutoKill0()
		{
			m_CardZero = new CardElementNumber(0.0f, CardPrototype.CardType.Pokemon);
		}

		public override void StartAction()
		{
			Clear();
			AddText("TapIt", new Vector2(200.0f, 150.0f), -6.0f, FontManager.Type.Tuto, 3, 0.0f, false);
			AddArrow(new Vector2(280.0f, 200.0f), "Images/Fx/Arrows/fl02", 0.0f);
			base.StartAction();
			m_ZeroKilled = false;
		}

		public override bool DoAction()
		{
			if (m_ZeroKilled)
			{
				return true;
			}

			// The left side must be a CardGroupAdd, or this cast throws.
			CardGroupAdd aParentMultLeft = (CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide;
			int nNbCard0 = 0;
			aParentMultLeft.CountCard(ref nNbCard0, m_CardZero, false);
			if (nNbCard0 == 0)
			{
				Clear();
				AddText("MthTutoKill0_2", new Vector2(130.0f, 240.0f), -6.0f, FontManager.Type.Tuto, 3, 0.0f, false);
				base.StartAction();
				// Setting the flag means the follow-up message is built only once.
				m_ZeroKilled = true;
			}

			return true;
		}
	}
}
