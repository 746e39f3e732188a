/*
 * Shows a hint text and arrow, then on each DoAction looks for a card equal to 1 sitting directly
 * inside a multiplication term of the equation's left side, and clears the hint once one is found.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using Zenject;
namespace TalreLin.Algebra.Core.Tutorials {
	public class MthTutoTurnInMult : MthTutoTextArrow
	{
		new private CardElementNumber m_CardOne;


		bool m_ActionDone;
		public MthTutoTurnInMult()
		{
			m_CardOne = new CardElementNumber(1, CardPrototype.CardType.Pokemon);

		}

		public override void StartAction()
		{
			m_ActionDone = false;
			AddText("MthTutoTurnInMult", new Vector2(80, 160), -6f, FontManager.Type.Tuto);
			AddArrow(new Vector2(180, 300), "Images/Fx/Arrows/fl04", 0);

			base.StartAction();
		}
		public override bool DoAction()
		{
			if (m_ActionDone)
			{
				return true;
			}
			// to 1



			CardGroupAdd mcga = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
			int count = 0;
			// Only one level is searched: for a left side 2 + (1·x) the count becomes 1, but a
			// bare 1 added on the left side is not counted.
			foreach (CardGroup.EqtGroupElt eqtGroupElt in mcga.m_LEqtGroupElt)
			{
				if (eqtGroupElt.m_Value is CardGroupMult)
				{
					foreach (CardGroup.EqtGroupElt eqtGroupElt2 in (eqtGroupElt.m_Value as CardGroupMult).m_LEqtGroupElt)
					{

						if (eqtGroupElt2.m_Value.IsSameValue(m_CardOne))
						{
							count++;

						}
					}
				}
			}

			if (count >= 1)
			{
				Clear();
				m_ActionDone = true;
			}
			return true;
		}

	}

}
