/*
 * Shows fixed-position text and two arrows, then on each DoAction counts cards equal to 0 on the
 * right side of the equation and clears the hints once at least one appears; m_ZeroFound keeps
 * them cleared afterwards.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using Zenject;
namespace TalreLin.Algebra.Core.Tutorials {
	public class MthTutoXmXTo0 : MthTutoTextArrow
	{
		new private CardElementNumber m_CardZero;

		bool m_ZeroFound;
		public MthTutoXmXTo0()
		{
			m_CardZero = new CardElementNumber(0, CardPrototype.CardType.Pokemon);

		}

		public override void StartAction()
		{
			m_ZeroFound = false;
			AddText("MthTutoXmXTo0", new Vector2(550, 150), -6f, FontManager.Type.Tuto);
			AddArrow(new Vector2(800, 390), "Images/Fx/Arrows/fl02", 0);
			AddArrow(new Vector2(695, 490), "Images/Fx/Arrows/fl02", 0);
			base.StartAction();
		}
		public override bool DoAction()
		{
			if (m_ZeroFound)
			{
				return true;
			}
			// The right side is read here, not the left side as in the other steps.
			CardGroupAdd mcga = LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd;
			int count = 0;
			mcga.CountCard( ref count, m_CardZero);
			if (count >= 1)
			{
				Clear();
				m_ZeroFound = true;
			}
			return true;
		}

	}

}
