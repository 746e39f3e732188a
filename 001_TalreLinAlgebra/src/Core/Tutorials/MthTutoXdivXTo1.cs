/*
 * Puts an arrow next to every multiplication term on both equation sides, with the explanatory
 * text beside the first one, then waits until the left side holds at least two cards equal to 1
 * before clearing them.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using Zenject;
namespace TalreLin.Algebra.Core.Tutorials {
	public class MthTutoXdivXTo1 : MthTutoTextArrow
	{
		new private CardElementNumber m_CardOne;

		bool m_FirstArrow;
		bool m_OneFound;

		public MthTutoXdivXTo1()
		{
			m_CardOne = new CardElementNumber(1, CardPrototype.CardType.Pokemon);

		}
		public void FindMultAndAddArrow(CardGroup mcga)
		{

			foreach (CardGroup.EqtGroupElt eqtGroupElt in mcga.m_LEqtGroupElt)
			{
				if (eqtGroupElt.m_Value is CardGroupMult)
				{
					Vector2 currentPos;
					// A term at local position (300, 200) gets its arrow at (260, 190) and, if it
					// is the first one, the text at (120, 70).
					currentPos.x = eqtGroupElt.m_Value.m_WL2.x - 40;
					currentPos.y = eqtGroupElt.m_Value.m_WL2.y - 10;
					AddArrow(currentPos, "Images/Fx/Arrows/xDiv1", 0);
					// m_FirstArrow is reset in StartAction and the left side is scanned first, so
					// the text is added once per start even when both sides have multiplication
					// terms.
					if (m_FirstArrow)
					{
						m_FirstArrow = false;
						AddText("MthTutoXdivXTo1", new Vector2(currentPos.x - 140, currentPos.y - 120), -6f, FontManager.Type.Tuto);
					}
				}
			}
		}
		public override void StartAction()
		{
			m_FirstArrow = true;
			m_OneFound = false;
			FindMultAndAddArrow(LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd);
			FindMultAndAddArrow(LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd);


			base.StartAction();
		}

		public override bool DoAction()
		{
			if (m_OneFound)
			{
				return true;
			}
			CardGroupAdd mcga = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
			int count = 0;
			mcga.CountCard( ref count, m_CardOne);
			if (count >= 2)
			{
				Clear();
				m_OneFound = true;
			}
			return true;
		}

	}

}
