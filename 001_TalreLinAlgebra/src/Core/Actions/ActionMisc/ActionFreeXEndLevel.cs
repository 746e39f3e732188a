/*
 * Card action that only runs while m_DoAction is set from outside; StartAction clears it, so by
 * default the first step ends the action. While set, each step runs the fade and clears the flag
 * once the fade is missing or done. In the Dream game the card's textures are swapped for a loaded
 * image.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionFreeXEndLevel : ActionCardBase
	{
		public bool m_DoAction;

		private ActionCardFadeTex m_ActFade;

		public ActionFreeXEndLevel(Card _card)
		{
			SetCard(_card);

			// Both the card and its prototype get the loaded texture; the card must be a
			// CardElementString or the cast throws.
			if(PrefMgr.m_Game==PrefMgr.Game.Dream)
			{
				((CardElementString)m_Card).m_Tex = Resources.Load("Images/Cartes/happySquirrel") as Texture2D;
				((CardElementString)m_Card).prototype.m_TexIma = Resources.Load("Images/Cartes/happySquirrel") as Texture2D;
			}
		}

		public override void StartAction()
		{
			m_DoAction = false;
		}

		public override bool DoAction()
		{
			if(m_DoAction == false)
			{
				EndAction();
				return false;
			}

			// A missing or finished fade clears the flag, and this step still returns true; the
			// next step ends the action.
			if(m_ActFade == null || m_ActFade.DoAction() == false)
			{
				m_DoAction = false;
			}

			return true;
		}

		public override void EndAction()
		{
		}
	}



}
