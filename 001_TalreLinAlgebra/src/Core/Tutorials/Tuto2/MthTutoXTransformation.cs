/*
 * A tutorial step that gathers every X card on both sides of the equation and plays a scripted
 * sequence. The sequence shows an appear cinematic, waits 2 seconds, has the avatar speak, waits
 * 1.5 seconds, transforms all X cards in parallel, then shows a disappear cinematic. If there are
 * no X cards the sequence is never started, and the first DoAction call ends the step. DoAction
 * and OnGUI forward to the sequence while it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	public class MthTutoXTransformation : MthTutoBase
	{
		public MthTutoXTransformation()
		{
		}

		public override void StartAction()
		{
			this.m_Type = MthTutoBase.Type.InGameInfo;
			this.m_ActCineAppear = new ActionCineStartAppear(true);
			this.m_ActCineDisappear = new ActionCineStartDisappear(true);
			this.m_ActSpeak = new ActionAvatarSpeak("Tuto2.TransformX", 4f, 0f, (float)(Screen.height - 180), 3, false, 5f, false);
			this.m_ActSerie = new ActionSerie();
			this.m_ActParaXT = new ActionParallel();
			List<Card> list = new List<Card>();
			// Both sides append into the same list, so it holds the left side's X cards followed
			// by the right side's.
			LevelController.instance.GetEqtLine().m_LeftSide.CountCard(list, FuncVerification.X_CARD, false);
			LevelController.instance.GetEqtLine().m_RightSide.CountCard(list, FuncVerification.X_CARD, false);
			this.m_ActSerie.AddAction(this.m_ActCineAppear);
			this.m_ActSerie.AddAction(new ActionWait(2f));
			for (int i = 0; i < list.Count; i++)
			{
				// Each X card gets its own transformation action with a texture loaded from
				// Resources. They share one parallel group, so they run together.
				this.m_ActParaXT.AddAction(new ActionXTransformation(list[i], 1f, Resources.Load("Images/CartesT/XPos_t") as Texture2D, 2, true));
			}
			// The appear and wait steps are already queued, but the sequence only starts when at
			// least one X card exists.
			if (list.Count > 0)
			{
				this.m_DoAction = true;
				this.m_ActSerie.AddAction(this.m_ActSpeak);
				this.m_ActSerie.AddAction(new ActionWait(1.5f));
				this.m_ActSerie.AddAction(this.m_ActParaXT);
				this.m_ActSerie.AddAction(this.m_ActCineDisappear);
				this.m_ActSerie.StartAction();
			}
			else
			{
				this.m_DoAction = false;
			}
		}

		public override bool DoAction()
		{
			if (!this.m_DoAction)
			{
				this.EndAction();
				return false;
			}
			// When the sequence reports it is done, this call still returns true. The next call
			// then finds m_DoAction false and returns false.
			if (!this.m_ActSerie.DoAction())
			{
				this.m_DoAction = false;
			}
			return true;
		}

		public override void EndAction()
		{
		}

		public override bool OnGUI()
		{
			if (!this.m_DoAction)
			{
				return false;
			}
			this.m_ActSerie.OnGUI();
			return true;
		}

		public ActionParallel m_ActParaXT;

		public ActionSerie m_ActSerie;

		private ActionCineStartAppear m_ActCineAppear;

		private ActionCineStartDisappear m_ActCineDisappear;

		private ActionAvatarSpeak m_ActSpeak;

		public bool m_DoAction;
	}
}
