/*
 * Walks the player through two steps on the equation line, which DoAction checks on every call.
 * First it waits until the left side holds exactly two over/under cards in a group, then replaces
 * the opening hint with a second hint and two arrows. It also waits until the right side has
 * exactly two multiplication groups, none of them with Gauffre, and then clears the hints. Each
 * flag stops its check from running again once it has passed.
 */
using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoDeckToMult : MthTutoTextArrow
	{
		private bool m_FirstCardOK = false;
		private bool m_ThirdCardOK = false;

		public override void StartAction()
		{
			m_FirstCardOK = false;
			m_ThirdCardOK = false;
			DisplayMessageOnLeftSide();
		}

		void DisplayMessageOnLeftSide()
		{
			Clear();
			AddText("MthTutoDeckToMult", new Vector2(430.0f, 270.0f), -6.0f, FontManager.Type.Tuto, 3, 0.0f, false);
			AddArrow(new Vector2(254.0f, 246.0f), "Images/Fx/Arrows/dktodiv1", 0.0f);
			base.StartAction();
		}
		void DetectFirstCard()
		{
			if (LevelController.instance.GetEqtLine().CountNbOverUnderInGroupOnLeftSide(true) == 2)
			{
				Clear();

				// If the right-side condition was met first, this only clears the opening hint and
				// shows no second message.
				if (!m_ThirdCardOK)
				{
					AddText("MthTutoDeckToMult2", new Vector2(80.0f, 460.0f), -6.0f, FontManager.Type.Tuto, 3, 0.0f, false);
					AddArrow(new Vector2(512.0f, 247.0f), "Images/Fx/Arrows/dktodiv2", 0.0f);
					AddArrow(new Vector2(512.0f, 442.0f), "Images/Fx/Arrows/dktodiv3", 0.0f);
					base.StartAction();
				}

				m_FirstCardOK = true;
			}
		}

		int CountGroupMultOnRightSide()
		{
			return LevelController.instance.GetEqtLine().CountGroupMultOnRightSide();
		}

		int CountGroupMultWithGauffreOnRightSide()
		{
			return LevelController.instance.GetEqtLine().CountGroupMultWithGauffreOnRightSide();
		}

		void DetectThirdCard()
		{
			int nNbGroup = CountGroupMultOnRightSide();
			int nNbGroupWG = CountGroupMultWithGauffreOnRightSide();
			if (nNbGroup == 2 && nNbGroupWG == 0)
			{
				Clear();
				m_ThirdCardOK = true;
			}
		}

		public override bool DoAction()
		{
			if (!m_FirstCardOK)
			{
				DetectFirstCard();
			}
			if (!m_ThirdCardOK)
			{
				DetectThirdCard();
			}

			return true;
		}

	}
}
