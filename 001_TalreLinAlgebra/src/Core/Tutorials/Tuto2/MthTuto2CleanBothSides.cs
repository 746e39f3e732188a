/*
 * Shows a text asking to clean both sides, then on each DoAction counts cards equal to 0 on the
 * right side. When none are left it clears the hint, stops the hand animation and restarts the
 * base display; while zeros remain and the left side holds exactly one zero, it replaces the text
 * with a hand animation at a fixed point, shown only once.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using System;
using UnityEngine;
using Zenject;
namespace TalreLin.Algebra.Core.Tutorials.Tuto2 
{
	public class MthTuto2CleanBothSides : MthTutoTextArrow
	{
		new private CardElementNumber m_CardZero;
		MthTuto2PayAttentionAnim m_Tuto2PayAttentionHand;

		bool m_ZeroKilled;
		bool m_PayAttentionDisplayed;
		public MthTuto2CleanBothSides()
		{
			m_CardZero = new CardElementNumber(0, CardPrototype.CardType.Pokemon);

		}

		public override void StartAction()
		{
			Clear();
			AddText("MthTutoCleanBothSides", new Vector2(550, 90), -6f, FontManager.Type.Tuto);
			base.StartAction();
			m_ZeroKilled = false;
		}

		void StartPayAttention()
		{
			m_Tuto2PayAttentionHand = new MthTuto2PayAttentionAnim();
			m_Tuto2PayAttentionHand.m_StartPos = new Vector2(615, 320);
			m_Tuto2PayAttentionHand.m_ActionDuration = FOREVER;
			m_Tuto2PayAttentionHand.StartAction();
		}
		void EndPayAttention()
		{
			if (m_Tuto2PayAttentionHand != null)
			{
				m_Tuto2PayAttentionHand.EndAction();
				m_Tuto2PayAttentionHand = null;
			}
		}

		public override bool DoAction()
		{
			// The hand is updated on every call, before the zero checks, and released when its own
			// DoAction returns false.
			if (m_Tuto2PayAttentionHand != null)
			{
				if (!m_Tuto2PayAttentionHand.DoAction())
				{
					EndPayAttention();
				}
			}


			if (m_ZeroKilled)
			{
				return true;
			}
			// to 0
			CardGroupAdd mcga = LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd;
			int count = 0;
			mcga.CountCard( ref count, m_CardZero);
			if (count == 0)
			{
				Clear();
				m_ZeroKilled = true;
 				EndPayAttention();
				base.StartAction();

			}
			else
			{
				if (!m_PayAttentionDisplayed)
				{ // pay attention, one zero on one side will cancel itself

					CardGroupAdd mcgaLeft = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
					int countLeft = 0;
					mcgaLeft.CountCard( ref countLeft, m_CardZero);
					// For example, one 0 on each side brings up the hand; two zeros on the left do
					// not.
					if (countLeft == 1)
					{
						Clear();
						m_PayAttentionDisplayed = true;
						StartPayAttention();
					}
				}
			}
			return true;
		}

		public override bool OnGUI()
		{
			base.OnGUI();
			if (m_Tuto2PayAttentionHand != null)
			{
				m_Tuto2PayAttentionHand.OnGUI();
			}
			return true;
		}

	}

}
