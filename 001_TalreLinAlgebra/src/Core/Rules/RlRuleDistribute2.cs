/*
 * Runs a two-step, interactive distribution of a factor over a sum. In Waiting, a card is accepted
 * if its parent product contains a sum, found by a recursive search. A click puts the rule manager
 * in non-auto mode with this rule, switches to AddToRound, animates a round texture at the sum and
 * registers the round as the snap target. Dropping the same card on the round calls DoDistribute,
 * which wraps every sum term into a product with a clone of the card, animates and destroys the
 * original, and returns to Waiting. m_CardStart and m_ParentAdd carry the chosen card and sum
 * between the two steps.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using static TalreLin.Algebra.Utilities.MouseController;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{

	public class RlRuleDistribute2 : RlRuleSnapTargetBase
	{

		public enum State
		{
			Waiting,
			AddToRound
		}
		/// <summary>
		/// Selects which phase CanExecute and ExecuteClic handle; it is reset to Waiting after
		/// distributing and on Abort.
		/// </summary>
		private State m_State = State.Waiting;

		public CardGroupAdd m_ParentAdd;

		
		private Texture2D m_TexRound;
		private Vector2 m_PosRound;
		private Rect m_RectRound;
		private ActionShowTexture m_ActionShowRound;
		
		private bool m_IsAbove = true;


		public RlRuleDistribute2 () : base ()
		{
			m_TexRound = Resources.Load("Anims/brackets/FactorizeArea") as Texture2D;
		}

		/// <summary>
		/// Returns the parent when it is a sum, or the grandparent when the parent is a product
		/// directly inside a sum; otherwise it returns null.
		/// </summary>
		private CardGroupAdd FindParentAdd (Card _Card)
		{
			CardGroupAdd parentAdd = null;
			if (_Card.parent == null) {
				return null;
			}
			Card parent = _Card.parent;
			if (parent is CardGroupAdd) {
				parentAdd = parent as CardGroupAdd;
			} else if (parent is CardGroupMult && parent.parent != null && parent.parent is CardGroupAdd) {
				parentAdd = parent.parent as CardGroupAdd;
			}
			return parentAdd;
		}
		/// <summary>
		/// A card counts as above unless it sits in a product whose entry for it is not positive.
		/// </summary>
		private bool CardIsAbove (Card _Card)
		{
			CardGroup parent = (CardGroup)_Card.parent;
			return (!(parent is CardGroupMult) || parent.CardIsPositiv (_Card));
		}

		/// <summary>
		/// Collects one matching factor from every term of the enclosing sum, or returns null if
		/// the sum lies on the left or right board or if any term is not a product holding a
		/// same-value card on the same sign side. For example, with a in ab + ac it returns both a
		/// cards; with ab + c it returns null.
		/// </summary>
		private List<Card> ParentAddContainsSameCard (Card _Card)
		{
			List<Card> lRes = new List<Card> ();

			m_ParentAdd = FindParentAdd (_Card);
			if (m_ParentAdd == null || LevelFunc.CardIsLeftOrRightBoard (m_ParentAdd)) {
				return null;
 			}
			m_IsAbove = CardIsAbove (_Card);
			foreach (CardGroup.EqtGroupElt currentGrpElt in m_ParentAdd.m_LEqtGroupElt) {
				Card mcbChild = currentGrpElt.m_Value;

				bool _fndChild = false;
				if (mcbChild is CardGroupMult) {
					foreach (CardGroup.EqtGroupElt groupElt in (mcbChild as CardGroupMult).m_LEqtGroupElt) {
						Card mcbChildOfChild = groupElt.m_Value;
						if (_Card.IsSameValue (mcbChildOfChild) && this.m_IsAbove == groupElt.m_Positiv) {
							lRes.Add (mcbChildOfChild);
							_fndChild = true;
							break;
						}
					}
				}
				if (!_fndChild) {
					return null;
				}
			}
			return lRes;
		}
		
		public override bool CanExecute (Evt _Evt, Card _Card)
		{
			switch (m_State) {
			case State.Waiting:
				return CanExecuteWaiting (_Evt, _Card);
			case State.AddToRound:
				return CanExecuteAddToRound (_Evt, _Card);
			default:
				return false;
			}
		}


		
		/// <summary>
		/// The search is depth first: the first sum among the children other than _Card wins, and
		/// nested products are searched before later siblings. For a in a·(b·(c+d))·(e+f), it
		/// returns c+d.
		/// </summary>
		private CardGroupAdd FindTargetGroupAdd (CardGroupMult _mcgm, Card _Card)
		{
			foreach(CardGroup.EqtGroupElt eq in _mcgm.m_LEqtGroupElt) 
			{
				Card mcbChild = eq.m_Value;
				
				if (mcbChild == _Card) continue;
				
				if (mcbChild is CardGroupAdd) {
					return mcbChild as CardGroupAdd;
				}
				else if (mcbChild is CardGroupMult)  {
					CardGroupAdd addRes = FindTargetGroupAdd (mcbChild as CardGroupMult, _Card);
					if (addRes != null) {
						return addRes;
					}
				}
			}
			return null;
		}
		public bool CanExecuteWaiting (Evt _Evt, Card _Card)
		{
			// The finished flag is reset here and set true only once distribution completes on
			// drag end.
			m_IsNonAutoFinished = false;
			
			// The card is recorded before the checks, so every evaluation overwrites it, including
			// rejected ones.
			m_CardStart = _Card;
			if (_Card == null)
				return false;
			if (!(_Card.parent is CardGroupMult))
				return false;
			m_ParentAdd = FindTargetGroupAdd (_Card.parent as CardGroupMult, _Card);
			if (m_ParentAdd == null) {
				return false;
			}

			return true;
		}
		public bool CanExecuteAddToRound (Evt _Evt, Card _Card)
		{
			// Only a drag that starts on the card picked in Waiting, while the sum is still known,
			// continues the interaction.
			if (_Evt.m_Type == TalreLin.Algebra.Utilities.MouseController.Type.DragStart
			    && m_CardStart == _Card
			    && m_ParentAdd != null)
				return true;
			return false;
		}
		
		private void CreateRoundAppearsAnim ()
		{
			// The anchor is the sum's horizontal centre at its y, and the snap rectangle is the
			// texture's size centred on it. For example, a sum at x 100 and width 60 with a 40 by
			// 40 texture gives anchor x 130 and a rectangle starting at x 110.
			m_PosRound.x = m_ParentAdd.m_WG2.x + m_ParentAdd.m_WG2.width / 2;
			m_PosRound.y = m_ParentAdd.m_WG2.y;

			ActionParallel actionGrp = new ActionParallel ();
			actionGrp.AddAction (new ActionPlaySound ("Sons/SndEff_ParticleWizz",1,0));
			
			m_ActionShowRound = new ActionShowTexture (m_PosRound, Vector2.zero, m_TexRound, 1000);
			List<PosTarget> lPosTarget = new List<PosTarget>();
			m_RectRound = new Rect (m_PosRound.x - m_TexRound.width / 2f, m_PosRound.y - m_TexRound.height / 2f, m_TexRound.width, m_TexRound.height); 
			PosTarget posTarget = new PosTarget (m_PosRound, Vector2.zero, 0, 1);
			lPosTarget.Add (posTarget);
			posTarget = new PosTarget(new Vector2(m_RectRound.x, m_RectRound.y), Vector2.one, 0.5f, 1);
			lPosTarget.Add (posTarget);
			m_ActionShowRound.m_LPosTarget = lPosTarget;
			actionGrp.AddAction (m_ActionShowRound);


			StartAction (actionGrp);
		}




		public override void ExecuteClic (Evt _Evt, Card _Card)
		{
			switch (m_State) {
			case State.Waiting:
				ExecuteClicWaiting (_Evt, _Card);
				break;
			}
		}

		private void ExecuteClicWaiting (Evt _Evt, Card _Card)
		{
			// Order matters here: CreateRoundAppearsAnim computes m_RectRound, which the snap
			// target registered next relies on.
			RlRuleMgr.m_Inst.SetNonAutoMode (this);
			m_State = State.AddToRound;
			CreateRoundAppearsAnim ();
			RegisterSnapTarget (new RlSnapTarget (m_RectRound, this, _Card, RlSnapTarget.Orientation.Complete));
		}

		public override void ExecuteDragStart (Evt _Evt, Card _Card)
		{
		}
		
		public override bool ExecuteNonAutoSnappingDragEnd (Evt _Evt, Card _Card)
		{
			if (m_State == State.AddToRound) {
				return ExecuteNonAutoSnappingDragEnd_AddToRound (_Evt, _Card);
			}
			return false;
		}

		/// <summary>
		/// Distribution happens first, then the phase resets, the rule is marked finished and the
		/// round display is ended and removed.
		/// </summary>
		public bool ExecuteNonAutoSnappingDragEnd_AddToRound (Evt _Evt, Card _Card)
		{
			
			DoDistribute ();
			
			
			m_State = State.Waiting;
			m_IsNonAutoFinished = true;
			if (m_ActionShowRound != null) {
				m_ActionShowRound.EndAction ();
				RemoveAction (m_ActionShowRound);
				m_ActionShowRound = null;
			}
			return true;
		}


		public void DoDistribute ()
		{
			// The sum takes over the product's local position.
			CardGroup parent = (CardGroup)m_CardStart.parent;
			
			// Transmit pos to new parentAdd
			m_ParentAdd.m_WL2.x = parent.m_WL2.x;
			m_ParentAdd.m_WL2.y = parent.m_WL2.y;
			
			// The flag is read while m_CardStart is still in parent. Each new product puts the
			// clone first with this flag, then a clone of the term, so dragging a onto (b + c)
			// gives a·b and a·c.
			bool _posStart = parent.CardIsPositiv (m_CardStart);
			
			ActionSerie actionMove = new ActionSerie ();
			
			ActionParallel actionGrpAcc = new ActionParallel ();
			foreach (CardGroup.EqtGroupElt mcbChild in m_ParentAdd.m_LEqtGroupElt) {
				CardGroupMult parentMult = new CardGroupMult ();

				Card cardNew = m_CardStart.Clone ();
				parentMult.Add (cardNew, _posStart);
				parentMult.Add (mcbChild.m_Value.Clone ());
				mcbChild.m_Value = parentMult;

				// The clones appear from the left in parallel with the original leaving to the
				// right, and the original is destroyed only after that parallel group in the
				// series.
				cardNew.m_PercentMvtBehindX = 1;
				ActionAnimAppears1 actionCardAppears = new ActionAnimAppears1 (cardNew, 
				                                                               ActionAnimAppears1.Direction.Left, 0.25f, false, true);
				actionGrpAcc.AddAction (actionCardAppears);
			}
			ActionAnimKill1 actionCardKill = new ActionAnimKill1 (m_CardStart,
			                                                      ActionAnimKill1.Direction.Right, 0.25f);
			actionGrpAcc.AddAction (actionCardKill);

			actionMove.AddAction (actionGrpAcc);

			ActionCardDestroy actionDestroy = new ActionCardDestroy (m_CardStart);
			actionMove.AddAction (actionDestroy);
			
			StartAction (actionMove);
			
			// Simplification covers the product that lost the card and the sum whose terms are now
			// products.
			CardFunc.SimplifyOnlyMult (parent);
			CardFunc.DoAllSimplification (parent);
			CardFunc.DoAllSimplification (m_ParentAdd);
			
			StartAction (new ActionWait (0.02f));
		}
		
		
		/// <summary>
		/// Only in AddToRound does the rule report an event area, which is the round's rectangle.
		/// </summary>
		public override void GetLEventRect (ref List<Rect> _LR)
		{ 
			switch (m_State) {
			case State.AddToRound:
				_LR.Add (m_RectRound);
							
				break;
			}
			
		}
		
		/// <summary>
		/// Returning to Waiting makes the next click start over; m_CardStart and m_ParentAdd keep
		/// their values.
		/// </summary>
		public override void Abort ()
		{
			base.Abort ();
			m_State = State.Waiting;
		}
	}
}
