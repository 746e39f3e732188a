/*
 * First runs the MthTutoGoal introduction; once its Next button ends it, the tutorial teaches
 * removing the zeros on both sides. DoAction polls the zeros and moves from NoZeroKilled through
 * OneZeroKilled to TwoZeroKilled. Along the way it swaps the hint so that arrows remain only over
 * sides that still hold a zero. While the introduction runs, OnGUI draws only the introduction.
 */
using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoKill0s : MthTutoTextArrow
	{
		enum State
		{
			ShowMessage,
			NoZeroKilled,
			OneZeroKilled,
			TwoZeroKilled,
		}
		State m_State;
		bool m_LeftZeroKilled = false;
		bool m_RightZeroKilled = false;

		MthTutoGoal m_TutoGoal;

		public override void StartAction()
		{
			Clear();
			m_State = State.ShowMessage;

			m_TutoGoal = new MthTutoGoal();
			m_TutoGoal.StartAction();

			m_Type = Type.InGameInfo;
			m_LeftZeroKilled = false;
			m_RightZeroKilled = false;
		}

		void PlaceTutorialAndTapIt()
		{
			float waitBeforeText = 0.8f;

			Clear();
			AddText("TapTapIt", new Vector2(200.0f, 140.0f), -6.0f, FontManager.Type.Tuto, 3, waitBeforeText, false);
			AddArrow(new Vector2(280.0f, 200.0f), "Images/Fx/Arrows/fl02", waitBeforeText);
			AddArrow(new Vector2(200.0f, 200.0f), "Images/Fx/Arrows/fl02S0", waitBeforeText);
			base.StartAction();
		}

		void RedisplayTapIt()
		{
			Clear();
			AddText("TapIt", new Vector2(200.0f, 140.0f), -6.0f, FontManager.Type.Tuto, 3, -m_WaitBeforeText, false);
			// The arrow at x 280 follows the right-side flag, and the arrow at x 200 follows the
			// left-side flag.
			if (!m_RightZeroKilled)
			{
				AddArrow(new Vector2(280.0f, 200.0f), "Images/Fx/Arrows/fl02", -m_WaitBeforeText);
			}
			if (!m_LeftZeroKilled)
			{
				AddArrow(new Vector2(200.0f, 200.0f), "Images/Fx/Arrows/fl02S0", -m_WaitBeforeText);
			}
			base.StartAction();
		}

		void DetectZeroes()
		{
			bool bNoZeroOnLeftSide = true;
			bool bNoZeroOnRightSide = true;
			var aCardElementNumber = LevelController.instance.GetEqtLine().FindZeroesOnLeftSide();
			foreach (CardElementNumber aNumber in aCardElementNumber)
			{
				// Zeros are split by m_WG2.x against 200: below counts as left, above counts as
				// right, and exactly 200 counts for neither side.
				if (aNumber.m_WG2.x < 200.0f)
				{
					bNoZeroOnLeftSide = false;
				}
				if (aNumber.m_WG2.x > 200.0f)
				{
					bNoZeroOnRightSide = false;
				}
			}
			// A side counts as done when no zero was found on it, including a side that never had
			// one.
			m_LeftZeroKilled = bNoZeroOnLeftSide;
			m_RightZeroKilled = bNoZeroOnRightSide;
		}

		void DisplayEndTutorial()
		{
			Clear();
			AddText("MthTutoKill0_2", new Vector2(130.0f, 250.0f), -6.0f, FontManager.Type.Tuto, 3, -m_WaitBeforeText, false);
			base.StartAction();
		}

		public override bool DoAction()
		{
			switch (m_State)
			{
				case State.ShowMessage:
					// MthTutoGoal.DoAction returns false once Next is pressed; the introduction is
					// then ended and dropped.
					if (!m_TutoGoal.DoAction())
					{
						m_TutoGoal.EndAction();
						m_TutoGoal = null;
						m_State = State.NoZeroKilled;
						PlaceTutorialAndTapIt();
					}
					return true;

				case State.TwoZeroKilled:

					return true;
			}

			DetectZeroes();
			if (m_State == State.NoZeroKilled)
			{
				m_Type = Type.InGameInfo;
				if (m_LeftZeroKilled || m_RightZeroKilled)
				{
					RedisplayTapIt();
					m_State = State.OneZeroKilled;
				}
			}

			// If both zeros go in the same frame, RedisplayTapIt runs first and is then replaced
			// by the end message.
			if (m_LeftZeroKilled && m_RightZeroKilled)
			{
				DisplayEndTutorial();
				m_State = State.TwoZeroKilled;
			}

			return true;
		}

		public override bool OnGUI()
		{
			switch (m_State)
			{
				case State.ShowMessage:
					m_TutoGoal.OnGUI();
					return true;
			}

			return base.OnGUI();
		}
	}
}
