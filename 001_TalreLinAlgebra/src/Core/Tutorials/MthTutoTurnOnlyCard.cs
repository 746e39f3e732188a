/*
 * Shows the same kind of hint text and arrow, but clears it once CountCard finds any card equal to
 * 1 in the left side of the equation, not only inside multiplication terms.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using Zenject;
namespace TalreLin.Algebra.Core.Tutorials {
	public class MthTutoTurnOnlyCard : MthTutoTextArrow
	{
		new private CardElementNumber m_CardOne;

		bool m_ActionDone;
		public MthTutoTurnOnlyCard()
		{
			m_CardOne = new CardElementNumber(1, CardPrototype.CardType.Pokemon);

		}

		public override void StartAction()
		{
			m_ActionDone = false;
			AddText("MthTutoTurnOnlyCard", new Vector2(80, 160), -6f, FontManager.Type.Tuto);
			AddArrow(new Vector2(180, 300), "Images/Fx/Arrows/fl04", 0);

			base.StartAction();
		}
		public override bool DoAction()
		{
			if (m_ActionDone)
			{
				return true;
			}



			CardGroupAdd mcga = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
			int count = 0;
			mcga.CountCard(ref count, m_CardOne);
			// m_ActionDone latches the result so later calls return at once; DoAction returns true
			// either way.
			if (count >= 1)
			{
				Clear();
				m_ActionDone = true;
			}
			return true;
		}

	}

}
