/*
 * Shows a hint with an arrow. On each DoAction it counts cards on the left side of the equation
 * line that match a template of value 1; once none remain, it clears the hint and stops checking.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoKill1 : MthTutoTextArrow
	{
		CardElementNumber m_CardOne;
		bool m_ActionDone;

		public MthTutoKill1()
		{
			m_CardOne = new CardElementNumber(1.0f, CardPrototype.CardType.Pokemon);
		}

		public override void StartAction()
		{
			m_ActionDone = false;
			AddText("MthTutoKill1", new Vector2(200.0f, 300.0f), -6.0f, FontManager.Type.Tuto, 3, 0.0f, false);
			AddArrow(new Vector2(230.0f, 220.0f), "Images/Fx/Arrows/kill2", 0.0f);
			base.StartAction();
		}

		public override bool DoAction()
		{
			if (m_ActionDone)
			{
				return true;
			}

			// aParentMultRight reads m_LeftSide, which must be a CardGroupAdd or this cast throws.
			CardGroupAdd aParentMultRight = (CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide;
			int nNbCard1 = 0;
			aParentMultRight.CountCard(ref nNbCard1, m_CardOne, false);
			if (nNbCard1 == 0)
			{
				Clear();
				m_ActionDone = true;
			}

			return true;
		}
	}
}
